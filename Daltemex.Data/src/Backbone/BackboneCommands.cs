using System.Xml.Linq;

namespace Daltemex.Backbone
{
    public partial class TelvidorRegisteredApplicationData
    {
        /// <summary>The application's queue; for the data server, its port.</summary>
        public string Queue { get; set; }

        /// <summary>Where the application runs, as TelvidorComputerAliasXml reads it.</summary>
        public string ComputerAliasXml { get; set; }
    }

    /// <summary>The commands a tool posts through the backbone.</summary>
    public enum TelvidorBackboneCommands
    {
        /// <summary>Credentials for the data server's login queue to check.</summary>
        LoginCredentials,

        /// <summary>The login dialog's settings, for the agent of this machine to keep.</summary>
        LoginSettings
    }

    /// <summary>A command to post: what it is, what it carries, where it goes and where its answer comes back.</summary>
    public class PostCommandArgs
    {
        public PostCommandArgs(string machineName, string applicationRid)
        {
            MachineName = machineName;
            ApplicationRid = applicationRid;
        }

        /// <summary>The id of the posting application (see TelvidorBackboneReference.ApplicationRid).</summary>
        public string ApplicationRid { get; private set; }

        public TelvidorBackboneCommands BackboneCommand { get; set; }

        public ITelvidorCommandInfo CommandInfo { get; set; }

        public string MachineName { get; set; }

        public string QueueName { get; set; }

        /// <summary>The queue the command goes to, "machine\private$\queue".</summary>
        public string FullDestinationQueue { get; set; }

        public string ReceiveQueue { get; set; }

        public string ResponseGuid { get; set; }

        public string SenderMachine { get; set; }
    }

    /// <summary>Posts a command to the queue its arguments name.</summary>
    public interface ITelvidorPostCommand
    {
        void PostCommandFullPath(PostCommandArgs postCommandArgs);
    }

    /// <summary>The addressing schemes of the preferences; the default names private queues.</summary>
    public enum TelvidorPreferencesState
    {
        DefaultAddressing
    }

    /// <summary>The machine and queue an address is built from.</summary>
    public class TelvidorAddressFieldsArg
    {
        public TelvidorAddressFieldsArg(string machineName, string queueName)
        {
            MachineName = machineName;
            QueueName = queueName;
        }

        public string MachineName { get; private set; }

        public string QueueName { get; private set; }
    }

    /// <summary>Builds a queue address from its fields.</summary>
    public interface ITelvidorAddressing
    {
        string Address { get; }

        void BuildAddress(TelvidorAddressFieldsArg fields);
    }

    /// <summary>The addressing of a preferences state.</summary>
    public class TelvidorAddressingFactory
    {
        public TelvidorAddressingFactory(TelvidorPreferencesState state)
        {
            IAddressing = new PrivateQueueAddressing();
        }

        public ITelvidorAddressing IAddressing { get; private set; }

        /// <summary>"machine\private$\queue"; "." stands for this machine when none is named.</summary>
        private sealed class PrivateQueueAddressing : ITelvidorAddressing
        {
            public string Address { get; private set; }

            public void BuildAddress(TelvidorAddressFieldsArg fields)
            {
                Address = (string.IsNullOrEmpty(fields.MachineName) ? "." : fields.MachineName) + @"\private$\" + fields.QueueName;
            }
        }
    }

    /// <summary>A computer of the backbone: its alias and its address.</summary>
    public interface ITelvidorComputerAlias
    {
        string ComputerAlias { get; set; }

        string Address { get; set; }
    }

    public class TelvidorComputerAlias : ITelvidorComputerAlias
    {
        public string ComputerAlias { get; set; }

        public string Address { get; set; }
    }

    /// <summary>A program of the backbone: its alias, its computer's alias and address, and its queue.</summary>
    public interface ITelvidorProgramAlias
    {
        string ProgramAlias { get; set; }

        string ProgramComputerAlias { get; set; }

        string Address { get; set; }

        string QueueName { get; set; }
    }

    public class TelvidorProgramAlias : ITelvidorProgramAlias
    {
        public string ProgramAlias { get; set; }

        public string ProgramComputerAlias { get; set; }

        public string Address { get; set; }

        public string QueueName { get; set; }
    }

    /// <summary>
    /// Reads where an application runs from its registration's ComputerAliasXml:
    /// &lt;ComputerAlias Name="computer" Address="address"&gt;&lt;ProgramAlias Name="program" Queue="queue"/&gt;&lt;/ComputerAlias&gt;.
    /// </summary>
    public class TelvidorComputerAliasXml
    {
        /// <summary>The computer and program aliases of the XML; null for those it does not hold.</summary>
        public void GenerateAliasObjects(string xml, ref ITelvidorComputerAlias computerAlias, ref ITelvidorProgramAlias programAlias)
        {
            computerAlias = null;
            programAlias = null;
            if (string.IsNullOrEmpty(xml))
            {
                return;
            }
            var computer = XElement.Parse(xml);
            computerAlias = new TelvidorComputerAlias { ComputerAlias = (string)computer.Attribute("Name"), Address = (string)computer.Attribute("Address") };
            var program = computer.Element("ProgramAlias");
            if (program != null)
            {
                programAlias = new TelvidorProgramAlias
                {
                    ProgramAlias = (string)program.Attribute("Name"),
                    ProgramComputerAlias = computerAlias.ComputerAlias,
                    Address = computerAlias.Address,
                    QueueName = (string)program.Attribute("Queue")
                };
            }
        }
    }

    /// <summary>A licence as it is posted to a program of the backbone (a licence file and what it was issued for).</summary>
    public class TelvidorLicenseInformation
    {
        public int AllowedMachineCodeChanges { get; set; }
        public string CompanyName { get; set; }
        public bool ContainsLicenseFile { get; set; }
        public string DongleNumber { get; set; }
        public string FileFilename { get; set; }
        public string FiveByFive { get; set; }
        public string InstallationLocation { get; set; }
        public string LicenseFile { get; set; }
        public string LicenseFileFingerprint { get; set; }
        public bool LookForDongle { get; set; }
        public string MachineCode { get; set; }
        public bool MachineIndependent { get; set; }
        public int NumberOfPlayers { get; set; }
        public int NumberOfProducts { get; set; }
        public int RenewalGrace { get; set; }
    }
}
