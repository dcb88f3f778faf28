/*
 * Keeps one single-instance Windows performance counter category for the data server and exposes
 * writable static counters for messages, file byte rates, players, studios, the send queue, send
 * threads and records awaiting a database write. Initialize, under a lock, makes sure the category
 * exists with every expected counter name, recreating it when one is missing, then opens each
 * counter at zero. The counter properties stay null until then, and Dispose zeroes, disposes and
 * nulls them. Adding a counter means editing its name constants,
 * PerformanceCountersDefinitionChanged, GetCounterCreationData, SetupPerformanceCounters and
 * DisposePerformanceCounters together.
 */
using System;
using System.Diagnostics;

namespace Daltemex.BackboneShared
{
  /// <summary>
  /// Provides a set of performance counters in the "Daltemex Moxie Data Server" category.
  /// </summary>
  [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands", Justification = "Refactoring considered significant risk in context of deadlines."), System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Scope = "method", Target = "Daltemex.Backbone.Shared.PerformanceCounters.#CreatePerformanceCounterCategory()", Justification = "Refactoring considered significant risk in context of deadlines."), System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Scope = "method", Target = "Daltemex.Backbone.Shared.PerformanceCounters.#SetupPerformanceCounters(System.String)", Justification = "Refactoring considered significant risk in context of deadlines.")]
  public static class PerformanceCounters
  {
    #region Constants

    private const string DataServerServiceName = "Daltemex Moxie Data Server";
    /// <summary>
    /// CreatePerformanceCounterCategory and RemovePerformanceCounterCategory act only on this name,
    /// so renaming it leaves any category created under the old name in place on machines that
    /// already have it.
    /// </summary>
    private const string DataServerCategory = "Daltemex Moxie Data Server";
    private const string DataServerCategoryHelp = "Performance metrics related to the Moxie Data Server.";
    /// <summary>
    /// Counter names are the keys that link the definitions in GetCounterCreationData, the presence
    /// check and the opened counters; the presence check matches them case-insensitively.
    /// </summary>
    private const string MessageBufferCountPC = "Message Count";
    private const string MessageBufferCountPCHelp = "The number of messages waiting to be processed at the Data Server.";
    private const string MessagesReceivedPerSecondPC = "Messages Received/sec";
    private const string MessagesReceivedPerSecondPCHelp = "Messages Received/sec is the rate at which messages are received.";
    private const string FileBytesReceivedPerSecondPC = "File Bytes Received/sec";
    private const string FileBytesReceivedPerSecondPCHelp = "File Bytes Received/sec is the rate at which file bytes are received.";
    private const string FileBytesSentPerSecondPC = "File Bytes Sent/sec";
    private const string FileBytesSentPerSecondPCHelp = "File Bytes Sent/sec is the rate at which file bytes are sent.";
    private const string PlayersRegisteredPC = "Players Registered";
    private const string PlayersRegisteredPCHelp = "The number of players registered in the Data Server.";
    private const string PlayersRemainingPC = "Players Remaining";
    private const string PlayersRemainingPCHelp = "The number of player registerrations remaining on the Data Server.";
    private const string PlayersConnectedPC = "Players Connected";
    private const string PlayersConnectedPCHelp = "The number of players connected to the Data Server.";
    private const string StudiosConnectedPC = "Studios Connected";
    private const string StudiosConnectedPCHelp = "The number of studios connected to the Data Server.";
    // Requirement #01340
    private const string SendQueueCountPC = "Send Queue Count";
    private const string SendQueueCountPCHelp = "The number of messages waiting to be sent from the Data Server.";
    private const string SendThreadCountPC = "Send Queue Thread Count";
    private const string SendThreadCountPCHelp = "The number of Send Threads In progress.";

    private const string DirtyRecordsCountPC = "Updated Records Count";
    private const string DirtyRecordsCountPCHelp = "Records that need to be commited to the DataBase";
    #endregion

    #region Fields
    /// <summary>
    /// Number of messages waiting to be processed.
    /// </summary>
    public static PerformanceCounter MessageBufferCount { get; private set; }

    /// <summary>
    /// Messages received per second.
    /// </summary>
    public static PerformanceCounter MessagesReceivedPerSecond { get; private set; }

    /// <summary>
    /// File Bytes recieved per second.
    /// </summary>
    public static PerformanceCounter FileBytesReceivedPerSecond { get; private set; }

    /// <summary>
    /// File Bytes sent per second.
    /// </summary>
    public static PerformanceCounter FileBytesSentPerSecond { get; private set; }

    /// <summary>
    /// Number of players registered.
    /// </summary>
    public static PerformanceCounter PlayersRegistered { get; private set; }

    /// <summary>
    /// Number of license registrations remaining on the server.
    /// </summary>
    public static PerformanceCounter PlayersRemainingCount { get; private set; }

    /// <summary>
    /// Number of records that need to be commited to the DataBase.
    /// </summary>
    public static PerformanceCounter DirtyRecordsCount { get; private set; }

    /// <summary>
    /// Number of currently-connected studios.
    /// </summary>
    public static PerformanceCounter StudiosConnected { get; private set; }

    /// <summary>
    /// Number of Player that are currently connected. 
    /// </summary>
    public static PerformanceCounter PlayersConnected { get; private set; }

    /// <summary>
    /// Number of messages waiting to be sent.
    /// Requirement #01340
    /// </summary>
    public static PerformanceCounter SendMessageBufferCount { get; private set; }

    /// <summary>
    /// Number of Send threads running. This is a special counter that every thread increments and decrements
    /// as the thread starts and stops. It can not be reset to 0 during the start of a range of threads as 
    /// some threads will already be running so ensure that the value is correct and matches the 
    /// actual number of send threads running.
    /// </summary>
    public static PerformanceCounter SendThreadCount { get; private set; }

    /// <summary>
    /// The TestCounter counter.
    /// </summary>
    public static PerformanceCounter TestCounterCounter { get; private set; }
    #endregion

    #region Methods
    /// <summary>
    /// Create the performance counters and initiallize the values.
    /// </summary>
    public static void Initialize()
    {
      // Monitor.Enter sets lockTaken only once the lock is held, so the finally block releases
      // only a lock this call owns, even if Enter itself throws.
      bool lockTaken = false;
      try
      {
        System.Threading.Monitor.Enter(_SyncRoot, ref lockTaken);
        
        // A null result means the category could not be found or created; then no counters are
        // opened, _Initialized keeps its value and every counter property stays as it was, null on
        // a first run.
        var category = CreatePerformanceCounterCategory();
        
        if (category != null)
        {
		      // Errors in counter setup that are not security or critical exceptions are absorbed
		      // inside SetupPerformanceCounters, so _Initialized becomes true even when some
		      // counters did not open.
		      SetupPerformanceCounters(DataServerCategory);
          _Initialized = true;
        }
      }
      finally
      {
        if (lockTaken)
        {
          System.Threading.Monitor.Exit(_SyncRoot);
        }
      }
    }

    /// <summary>
    /// Takes the same lock as Initialize so teardown and setup never interleave; it does nothing
    /// unless an Initialize has succeeded, and afterwards every counter property is null.
    /// </summary>
    public static void Dispose()
    {
      bool lockTaken = false;
      try
      {
        System.Threading.Monitor.Enter(_SyncRoot, ref lockTaken);
        
        if (_Initialized)
        {
          DisposePerformanceCounters();
        }
      }
      finally
      {
        if (lockTaken)
        {
          System.Threading.Monitor.Exit(_SyncRoot);
        }
      }
    }

    /// <summary>
    /// Decrements the Dirty Record Count (number of DataBase Records that need to be written), without going below 0.
    /// </summary>
    public static void DecrementDirtyRecordsCounter()
    {
      // Reading RawValue first keeps the value from going below zero: 1 becomes 0, and a further
      // call at 0 changes nothing. A null counter, before Initialize or after Dispose, makes the
      // call a no-op.
      if (DirtyRecordsCount != null && DirtyRecordsCount.RawValue > 0)
      {
        DirtyRecordsCount.Decrement();
      }
    }
    #endregion

    #region Private methods
    /// <summary>
    /// Create the "Daltemex Moxie Data Server" performance counter category.
    /// </summary>
    /// <returns></returns>
    private static PerformanceCounterCategory CreatePerformanceCounterCategory()
    {
      try
      {
        // A missing category is created with every definition from GetCounterCreationData in one
        // step.
        if (!PerformanceCounterCategory.Exists(DataServerCategory))
        {
          CounterCreationDataCollection counters = GetCounterCreationData();
          return PerformanceCounterCategory.Create(DataServerCategory, DataServerCategoryHelp,
                                                   PerformanceCounterCategoryType.SingleInstance, counters);
        }
        else
        {
          // When the category exists it is located by a case-insensitive scan of all categories,
          // and its counter names are checked against the expected set.
          PerformanceCounterCategory[] cats = PerformanceCounterCategory.GetCategories();
          foreach (PerformanceCounterCategory pcc in cats)
          {
            if (pcc.CategoryName.Equals(DataServerCategory, StringComparison.OrdinalIgnoreCase))
            {
              var categories = pcc.GetCounters();
              if (PerformanceCountersDefinitionChanged(categories))
              {
                // The API has no way to add counters to an existing category, so a changed
                // definition is handled by deleting and recreating the whole category, which
                // discards the values held in it.
                RemovePerformanceCounterCategory();
                var counters = GetCounterCreationData();
                return PerformanceCounterCategory.Create(DataServerCategory, DataServerCategoryHelp,
                        PerformanceCounterCategoryType.SingleInstance, counters);
              }
              else
              {
                return pcc;
              }
            }
          }
        }
      }
      catch (Exception x)
      {
        // OutOfMemoryException is rethrown with its stack intact; any other failure is traced and
        // null is returned, which Initialize treats as no counters.
        if (x is OutOfMemoryException)
        {
          throw;
        }

        Trace.TraceError("Error on creating DataServer performance counters {0}", x);
      }
      // Also reached when Exists reported the category but the scan over GetCategories did not
      // find it.
      return null;
    }

    /// <summary>
    /// Given an array of performance counters, returns true, if one of the object counters 
    /// is missing tell us that we need to remove and re-add performance counters
    /// </summary>
    /// <param name="performanceCounters">Performance counters in the Data Server</param>
    /// <returns>Returns Whether or not a counter is missing in the Data Server that is defined in this file </returns>
    private static bool PerformanceCountersDefinitionChanged(PerformanceCounter[] performanceCounters)
    {
      // A leftover "Test Count" counter also counts as a changed definition, so such a category is
      // rebuilt without it.
      if (PerformanceCounterAlreadyExists("Test Count", performanceCounters)) { return true; }
      // Only names are compared: changing a counter's type or help text in GetCounterCreationData
      // alone does not trigger recreation, and a counter added there must also be listed here.
      if (!PerformanceCounterAlreadyExists(MessageBufferCountPC, performanceCounters)) { return true; }
      if (!PerformanceCounterAlreadyExists(MessagesReceivedPerSecondPC, performanceCounters)) { return true; }
      if (!PerformanceCounterAlreadyExists(FileBytesReceivedPerSecondPC, performanceCounters)) { return true; }
      if (!PerformanceCounterAlreadyExists(FileBytesSentPerSecondPC, performanceCounters)) { return true; }
      if (!PerformanceCounterAlreadyExists(PlayersRegisteredPC, performanceCounters)) { return true; }
      if (!PerformanceCounterAlreadyExists(PlayersRemainingPC, performanceCounters)) { return true; }
      if (!PerformanceCounterAlreadyExists(PlayersConnectedPC, performanceCounters)) { return true; }
      if (!PerformanceCounterAlreadyExists(StudiosConnectedPC, performanceCounters)) { return true; }
      // Requirement #01340
      if (!PerformanceCounterAlreadyExists(SendQueueCountPC, performanceCounters)) { return true; }
      if (!PerformanceCounterAlreadyExists(SendThreadCountPC, performanceCounters)) { return true; }
      if (!PerformanceCounterAlreadyExists(DirtyRecordsCountPC, performanceCounters)) { return true; }
      return false;
    }

    /// <summary>
    /// Exceptions that ExceptionUtils.IsSecurityOrCriticalException accepts propagate and all
    /// others are ignored, so a failed delete is silent. Inside CreatePerformanceCounterCategory a
    /// silently failed delete makes the following Create throw because the category still exists,
    /// which ends in a null result.
    /// </summary>
    public static void RemovePerformanceCounterCategory()
    {
      try
      {
        if (PerformanceCounterCategory.Exists(DataServerCategory))
        {
          PerformanceCounterCategory.Delete(DataServerCategory);
        }
      }
      catch (Exception ex)
      {
        if (ExceptionUtils.IsSecurityOrCriticalException(ex))
        {
          throw ex;
        }
      }
      return;
    }

    /// <summary>
    /// Initialize the specified group of performance counters.
    /// </summary>
    /// <param name="instanceName"></param>
    private static void SetupPerformanceCounters(string instanceName)
    {
      try
      {
        // Counters open in this order; if one throws an absorbed exception, that property and
        // every later one keep their previous value, null on a first run, while the earlier ones
        // stay open.
        MessageBufferCount = CreatePerformanceCounter(MessageBufferCountPC, instanceName);
        MessagesReceivedPerSecond = CreatePerformanceCounter(MessagesReceivedPerSecondPC, instanceName);
        FileBytesReceivedPerSecond = CreatePerformanceCounter(FileBytesReceivedPerSecondPC, instanceName);
        FileBytesSentPerSecond = CreatePerformanceCounter(FileBytesSentPerSecondPC, instanceName);
        PlayersRegistered = CreatePerformanceCounter(PlayersRegisteredPC, instanceName);
        PlayersRemainingCount = CreatePerformanceCounter(PlayersRemainingPC, instanceName);
        PlayersConnected = CreatePerformanceCounter(PlayersConnectedPC, instanceName);
        StudiosConnected = CreatePerformanceCounter(StudiosConnectedPC, instanceName);
        // Requirement #01340
        SendMessageBufferCount = CreatePerformanceCounter(SendQueueCountPC, instanceName);
        SendThreadCount = CreatePerformanceCounter(SendThreadCountPC, instanceName);
        DirtyRecordsCount = CreatePerformanceCounter(DirtyRecordsCountPC, instanceName);
      }
      catch (Exception ex)
      {
        // Critical exceptions propagate out to Initialize, which then skips setting _Initialized
        // and still releases the lock in its finally block.
        if (ExceptionUtils.IsSecurityOrCriticalException(ex))
        {
          throw ex;
        }
      }

    }

    /// <summary>
    /// Create a single performance counter and initialize it's value to zero.
    /// </summary>
    /// <param name="counterName"></param>
    /// <returns></returns>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "Refactoring considered significant risk in context of deadlines.")]
    private static PerformanceCounter CreatePerformanceCounter(string counterName, string instanceName)
    {
      // Opens the counter writable (readOnly false) with no instance name, matching the
      // SingleInstance category. Setting RawValue to 0 resets the system-wide value, so a count
      // left over from an earlier run starts again at zero.
      PerformanceCounter performanceCounter = 
        new PerformanceCounter(DataServerCategory, counterName, false) { RawValue = 0 };
      
      return performanceCounter;
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Globalization", "CA1304:SpecifyCultureInfo", MessageId = "System.String.ToLower", Justification = "Refactoring considered significant risk in context of deadlines."), System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1309:UseOrdinalStringComparison", MessageId = "System.String.Compare(System.String,System.String,System.Boolean,System.Globalization.CultureInfo)", Justification = "Refactoring considered significant risk in context of deadlines.")]
    private static bool PerformanceCounterAlreadyExists(string counterName, PerformanceCounter[] dataServerPerformanceCounters)
    {
      // Linear scan using ordinal case-insensitive comparison that stops at the first match; an
      // empty array yields false.
      bool counterAlreadyExists = false;

      foreach (PerformanceCounter dataServerPerformanceCounter in dataServerPerformanceCounters)
      {
        if (dataServerPerformanceCounter.CounterName.Equals(counterName,StringComparison.OrdinalIgnoreCase))
        {
          counterAlreadyExists = true;
          break;
        }
      }

      return counterAlreadyExists;
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.Diagnostics.CounterCreationDataCollection.Add(System.Diagnostics.CounterCreationData)", Justification = "Refactoring considered significant risk in context of deadlines.")]
    private static CounterCreationDataCollection GetCounterCreationData()
    {
      // NumberOfItems32 counters show their raw value as is, while the three
      // RateOfCountsPerSecond64 counters show the change between two samples divided by the time
      // between them; for example, 50 increments between samples one second apart display as 50
      // per second. The names here must match those checked in
      // PerformanceCountersDefinitionChanged.
      return new CounterCreationDataCollection()
                                 {						 
                                   new CounterCreationData(
                                     MessageBufferCountPC,
                                     MessageBufferCountPCHelp,
                                     PerformanceCounterType.NumberOfItems32),
                                   new CounterCreationData(
                                     MessagesReceivedPerSecondPC,
                                     MessagesReceivedPerSecondPCHelp,
                                     PerformanceCounterType.RateOfCountsPerSecond64),
                                  new CounterCreationData(
                                     FileBytesReceivedPerSecondPC,
                                     FileBytesReceivedPerSecondPCHelp,
                                     PerformanceCounterType.RateOfCountsPerSecond64),
                                   new CounterCreationData(
                                     FileBytesSentPerSecondPC,
                                     FileBytesSentPerSecondPCHelp,
                                     PerformanceCounterType.RateOfCountsPerSecond64),
                                   new CounterCreationData(
                                     PlayersRegisteredPC,
                                     PlayersRegisteredPCHelp,
                                     PerformanceCounterType.NumberOfItems32),
                                   new CounterCreationData(
                                     PlayersRemainingPC,
                                     PlayersRemainingPCHelp,
                                     PerformanceCounterType.NumberOfItems32),
                                   new CounterCreationData(
                                     PlayersConnectedPC,
                                     PlayersConnectedPCHelp,
                                     PerformanceCounterType.NumberOfItems32),
                                   new CounterCreationData(
                                     StudiosConnectedPC,
                                     StudiosConnectedPCHelp,
                                     PerformanceCounterType.NumberOfItems32),
                                   // Requirement #01340
                                   new CounterCreationData(
                                     SendQueueCountPC,
                                     SendQueueCountPCHelp,
                                     PerformanceCounterType.NumberOfItems32),
                                   new CounterCreationData(
                                     SendThreadCountPC,
                                     SendThreadCountPCHelp,
                                     PerformanceCounterType.NumberOfItems32),
                                   new CounterCreationData(
                                     DirtyRecordsCountPC,
                                     DirtyRecordsCountPCHelp,
                                     PerformanceCounterType.NumberOfItems32)
                                 };
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Refactoring considered significant risk in context of deadlines.")]
    private static void DisposePerformanceCounters()
    {
      // Each counter is zeroed before disposal so its last value is not left in the shared
      // counter, then set to null, which turns DecrementDirtyRecordsCounter into a no-op.
      if (MessageBufferCount != null)
      {
        MessageBufferCount.RawValue = 0;
        MessageBufferCount.Dispose();
      }
      MessageBufferCount = null;

      if (MessagesReceivedPerSecond != null)
      {
        MessagesReceivedPerSecond.RawValue = 0;
        MessagesReceivedPerSecond.Dispose();
      }
      MessagesReceivedPerSecond = null;

      if (FileBytesReceivedPerSecond != null)
      {
        FileBytesReceivedPerSecond.RawValue = 0;
        FileBytesReceivedPerSecond.Dispose();
      }
      FileBytesReceivedPerSecond = null;

      if (FileBytesSentPerSecond != null)
      {
        FileBytesSentPerSecond.RawValue = 0;
        FileBytesSentPerSecond.Dispose();
      }
      FileBytesSentPerSecond = null;

      if (PlayersRegistered != null)
      {
        PlayersRegistered.RawValue = 0;
        PlayersRegistered.Dispose();
      }
      PlayersRegistered = null;

      if (PlayersRemainingCount != null)
      {
        PlayersRemainingCount.RawValue = 0;
        PlayersRemainingCount.Dispose();
      }
      PlayersRemainingCount = null;

      if (PlayersConnected != null)
      {
        PlayersConnected.RawValue = 0;
        PlayersConnected.Dispose();
      }
      PlayersConnected = null;

      if (StudiosConnected != null)
      {
        StudiosConnected.RawValue = 0;
        StudiosConnected.Dispose();
      }
      StudiosConnected = null;

      if (SendMessageBufferCount != null)
      {
        SendMessageBufferCount.RawValue = 0;
        SendMessageBufferCount.Dispose();
      }
      SendMessageBufferCount = null;

      if (SendThreadCount != null)
      {
        SendThreadCount.RawValue = 0;
        SendThreadCount.Dispose();
      }
      SendThreadCount = null;

      if (DirtyRecordsCount != null)
      {
        DirtyRecordsCount.RawValue = 0;
        DirtyRecordsCount.Dispose();
      }
      DirtyRecordsCount = null;
    }
    #endregion

    #region Fields
    /// <summary>
    /// Initialized Flag.
    /// </summary>
    private static bool _Initialized = false;
    /// <summary>
    /// Object to sync threads updates.
    /// </summary>
    private static Object _SyncRoot = new Object();
    #endregion
  }
}
