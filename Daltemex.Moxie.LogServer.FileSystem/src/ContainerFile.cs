using System;

namespace Daltemex.Moxie.LogServer.FileSystem
{
    /// <summary>
    /// Represents a file container that has been persisted to disk, containing one or more log files. 
    /// </summary>
    /// <remarks>
    /// Since containers can be zip files or other content containers persisted to SQL, we have to extend our
    /// container id and file name.
    /// </remarks>
    public class ContainerFile
    {
        /// <summary>
        /// Constructor <see cref="ContainerFile"/>
        /// </summary>
        /// <param name="fileName">File name</param>
        /// <param name="creationDateTime">Creation Date and Time</param>
        /// <param name="containerId">Unique id of the container</param>
        /// <param name="forest">Forest Name User of the log provider</param>
        /// <param name="domain">Domain Name of the log provider</param>
        /// <param name="computerName">Computer Name of the log provider</param>
        /// <param name="status">Established status of the container</param>
        /// <exception cref="ArgumentNullException">Thrown if the fileName, forest, domain or computer name is null</exception>
        /// <exception cref="ArgumentException">Thrown if the fileName, forest, domain or computer name is whitespace or empty</exception>
        /// <exception cref="ArgumentException">Thrown if the containerId is <see cref="Guid.Empty"/></exception>
        public ContainerFile(string fileName, DateTime creationDateTime, Guid containerId, string forest, string domain, string computerName, Moxie.ContentLogging.Status.ContentLogStatus status)
        {
            // A null name is reported separately from an empty or whitespace one so callers get
            // ArgumentNullException rather than ArgumentException; the whitespace check alone
            // would accept neither but would not tell them apart.
            if (fileName == null)
                throw new ArgumentNullException("fileName");
            if (string.IsNullOrWhiteSpace(fileName))
                throw new ArgumentException("Empty or whitespace", "fileName");
            // Guid.Empty is refused because the id is what status changes are keyed on;
            // creationDateTime and status are taken as given with no range check.
            if (containerId == Guid.Empty)
                throw new ArgumentException("Guid cannot be zero.", "containerId");
            if (forest == null)
                throw new ArgumentNullException("forest");
            if (string.IsNullOrWhiteSpace(forest))
                throw new ArgumentException("Empty or whitespace", "forest");
            if (domain == null)
                throw new ArgumentNullException("domain");
            if (string.IsNullOrWhiteSpace(domain))
                throw new ArgumentException("Empty or whitespace", "domain");
            if (computerName == null)
                throw new ArgumentNullException("computerName");
            if (string.IsNullOrWhiteSpace(computerName))
                throw new ArgumentException("Empty or whitespace", "computerName");

            // Every property is set only after all checks pass, so a throwing constructor never
            // leaves a partly filled instance.
            FileName = fileName;
            CreationDateTime = creationDateTime;
            ContainerId = containerId;
            Forest = forest;
            Domain = domain;
            ComputerName = computerName;
            // Status is the only property with a non-private setter, so code in this assembly can
            // move a container to a new state after construction.
            Status = status;
        }

        /// <summary>
        /// Container File Name
        /// </summary>
        public string FileName { get; private set; }
        /// <summary>
        /// Creation Date and Time of the container file
        /// </summary>
        public DateTime CreationDateTime { get; private set; }
        /// <summary>
        /// Unique container identifier
        /// </summary>
        public Guid ContainerId { get; private set; }
        /// <summary>
        /// Forest Name of the log Provider
        /// </summary>
        public string Forest { get; private set; }
        /// <summary>
        /// Domain Name of the log Provider
        /// </summary>
        public string Domain { get; private set; }
        /// <summary>
        /// Computer name of the log provider
        /// </summary>
        public string ComputerName { get; private set; }
        /// <summary>
        /// Container state
        /// </summary>
        public Moxie.ContentLogging.Status.ContentLogStatus Status { get; internal set; }
    }
}
