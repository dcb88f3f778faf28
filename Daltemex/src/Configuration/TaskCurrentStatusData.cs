using System.Xml.Linq;

namespace Daltemex.Configuration {
  using System;
  using System.Collections.Generic;
  using System.Globalization;

  /// <summary>
  /// Holds the last known status of each script task, keyed by task id, and reads and writes it as
  /// a "tasks" element with one "task" child per entry.
  /// </summary>
  public class TaskCurrentStatusData
  {
    #region Private Data Members

    private const string LocalStatusTime = "lt";

    private const string RootTasks = "tasks";

    private const string RootTaskStatus = "task";

    private const string TaskStatusId = "id";

    private const string TaskStatusMsg = "msg";

    private const string UtcStatusTime = "ut";

    #endregion Private Data Members

    #region Public Members
    /// <summary>
    /// Holds one XElement that contain all the Script-Tasks status.
    /// </summary>
    public XElement ScriptTasksStatus { get; set; }

    /// <summary>
    /// Collection of the status of script task
    /// </summary>
    public Dictionary<string, TaskStatus> TaskStatusCollection { get; set; }

    /// <summary>
    /// Gets current Task Status as an XElement.
    /// </summary>
    public XElement Value
    {
      get
      {
        // Builds a new element on every read, so the root timestamps are the time of the read, not
        // of the last update.
        return AsXElement();
      }
    }

    /// <summary>
    /// Gets or sets local time of the request for script task status
    /// </summary>
    public DateTime LocalTime { get; set; }

    /// <summary>
    /// Gets or sets UTC time of the request for script task status
    /// </summary>
    public DateTime UtcTime { get; set; }

    #endregion Public Members

    #region Constructors and Destructor
    /// <summary>
    /// Initializes a new instance of the <see cref="TaskCurrentStatusData"/> class.
    /// </summary>
    public TaskCurrentStatusData()
    {
      this.TaskStatusCollection = new Dictionary<string, TaskStatus>();
    }        

    /// <summary>
    /// Initializes a new instance of the <see cref="TaskCurrentStatusData"/> class.
    /// </summary>
    /// <param name="taskStatusNode">
    /// The task Node.
    /// </param>
    public TaskCurrentStatusData(XElement taskStatusNode)
    {
      this.TaskStatusCollection = new Dictionary<string, TaskStatus>();
      this.BuildFromXElement(taskStatusNode);
    }
    #endregion Constructors and Destructor

    #region Public Methods

    /// <summary>
    /// Clear all the status of script tasks
    /// </summary>
    public void Clear()
    {
      if (this.TaskStatusCollection.Keys.Count > 0)
      {
        this.TaskStatusCollection.Clear();
      }
    }

    /// <summary>
    /// Handle updating the task status in the dictionary.
    /// </summary>
    /// <param name="id">task id</param>
    /// <param name="taskStatusStr">task status, format: {result}-{time}</param>
    public void UpdateTaskStatus(string id, string taskStatusStr)
    {
      TaskStatus taskStatus = new TaskStatus(taskStatusStr);

      // Everything from the first "=GUID=" onward is dropped, so "job=GUID=abc" and "job=GUID=xyz"
      // share the key "job" and the later update replaces the earlier one.
      string trimmedId = id.Contains("=GUID=") ? id.Substring(0, id.IndexOf("=GUID=")) : id;

      // Adding a new id and overwriting an existing one both leave exactly one entry per trimmed
      // id.
      if (!this.TaskStatusCollection.ContainsKey(trimmedId))
      {
        this.TaskStatusCollection.Add(trimmedId, taskStatus);
      }
      else
      {
        this.TaskStatusCollection[trimmedId] = taskStatus;
      }
    }
    #endregion Public Methods

    #region Protected Methods

    /// <summary>
    /// Gets current Task Status as an XElement.
    /// </summary>
    /// <returns>
    /// Task status as an XElement.
    /// </returns>
    private XElement AsXElement()
    {
      XElement element = new XElement(RootTasks);

      // Both stamps use the same pattern that BuildFromXElement parses, and carry no time zone;
      // the attribute name alone tells UTC from local.
      element.Add(new XAttribute(UtcStatusTime, DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss")));
      element.Add(new XAttribute(LocalStatusTime, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")));

      foreach (KeyValuePair<string, TaskStatus> pair in this.TaskStatusCollection)
      {
        XElement taskElement = new XElement(RootTaskStatus);

        taskElement.Add(new XAttribute(TaskStatusId, pair.Key));
        taskElement.Add(new XAttribute(UtcStatusTime, pair.Value.UtcTime.ToString("yyyy-MM-dd HH:mm:ss")));
        taskElement.Add(new XAttribute(LocalStatusTime, pair.Value.LocalTime.ToString("yyyy-MM-dd HH:mm:ss")));
        taskElement.Add(new XAttribute(TaskStatusMsg, pair.Value.Status));

        element.Add(taskElement);
      }

      return element;
    }

    /// <summary>
    /// Build from xmlData
    /// </summary>
    /// <param name="taskStatusXElement">
    /// The task xml data.
    /// </param>
    private void BuildFromXElement(XElement taskStatusXElement)
    {
      if (taskStatusXElement == null)
      {
        return;
      }

      // Existing entries are cleared before parsing, so a document that turns out to be malformed
      // leaves the collection empty or partly filled rather than unchanged.
      this.TaskStatusCollection.Clear();

      try
      {
        XElement xmlNode = taskStatusXElement;

        // The root name is compared ignoring case, so "Tasks" is accepted as well as "tasks".
        if ((null != xmlNode.Name) && 
          string.Compare(xmlNode.Name.ToString(), RootTasks, StringComparison.OrdinalIgnoreCase) == 0)
        {
          XAttribute timeAttribute = xmlNode.Attribute(UtcStatusTime);

          DateTime updatedTime;
          if ((null != timeAttribute) && DateTime.TryParseExact(
            timeAttribute.Value,
            "yyyy-MM-dd HH:mm:ss",
            CultureInfo.InvariantCulture,
            System.Globalization.DateTimeStyles.AdjustToUniversal,
            out updatedTime))
          {
            this.UtcTime = updatedTime;
          }

          timeAttribute = xmlNode.Attribute(LocalStatusTime);
          if ((null != timeAttribute) && DateTime.TryParseExact(
            timeAttribute.Value,
            "yyyy-MM-dd HH:mm:ss",
            CultureInfo.InvariantCulture,
            System.Globalization.DateTimeStyles.AssumeLocal,
            out updatedTime))
          {
            this.LocalTime = updatedTime;
          }

          foreach (XElement taskStatus in xmlNode.Elements())
          {
            // Children without attributes are skipped, and the child element's name is never
            // checked.
            if (taskStatus.HasAttributes)
            {
              string id = string.Empty;
              string msg = string.Empty;
              // A time that is missing or does not parse falls back to the moment of loading, not
              // to the stored value.
              DateTime utcUpdatedTime = DateTime.UtcNow;
              DateTime localUpdatedTime = DateTime.Now;

              foreach (XAttribute xAttribute in taskStatus.Attributes())
              {
                if (null != xAttribute.Name)
                {
                  if (string.Compare(xAttribute.Name.ToString(), TaskStatusId, StringComparison.OrdinalIgnoreCase) == 0)
                  {
                    id = xAttribute.Value;
                  }
                  else if (string.Compare(xAttribute.Name.ToString(), TaskStatusMsg, StringComparison.OrdinalIgnoreCase) == 0)
                  {
                    msg = xAttribute.Value;
                  }
                  else if (string.Compare(xAttribute.Name.ToString(), UtcStatusTime, StringComparison.OrdinalIgnoreCase) == 0)
                  {
                    DateTime dateTime;
                    if (DateTime.TryParseExact(xAttribute.Value, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AdjustToUniversal, out dateTime))
                    {
                      utcUpdatedTime = dateTime;
                    }
                  }
                  else if (string.Compare(xAttribute.Name.ToString(), LocalStatusTime, StringComparison.OrdinalIgnoreCase) == 0)
                  {
                    DateTime dateTime;
                    if (DateTime.TryParseExact(xAttribute.Value, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeLocal, out dateTime))
                    {
                      localUpdatedTime = dateTime;
                    }
                  }
                }
              }

              TaskStatus status = new TaskStatus(msg, utcUpdatedTime, localUpdatedTime);
              // Add throws on a duplicate id, and also for an entry with no id after the first
              // one, because both default to an empty string. The catch below then stops the load,
              // keeping only the entries read so far.
              this.TaskStatusCollection.Add(id, status);
            }
          }
        }
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// Delete the task status
    /// </summary>
    /// <param name="id">task id</param>
    public void DeleteTaskStatus(string id)
    {
      this.TaskStatusCollection.Remove(id);
    }
    #endregion Protected Methods
  }
}
