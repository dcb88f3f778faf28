/*
 * Keeps a local table of cell values that mirrors a remote server over an IPWorks TCP connection,
 * and exposes it as a dictionary keyed by DataPipeCell. InitializeSocket must run first: it
 * creates the socket, reads the certificate settings and optionally enables TLS, and only then can
 * ConnectToServer, the writers or the timer work. Local writes update the shared table and send
 * "locator TAB value CR" records. Incoming text is parsed by ReadData, which applies changes to
 * the table and tracks the initial load sheet by sheet before DataReceived is raised. The table,
 * the parse buffer and the load state are static, so every instance shares them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using nsoftware.IPWorks;

namespace Daltemex.Communication.DataPipe
{
  /// <summary>
  /// Implements both the generic dictionary and the non-generic ICollection. Reads and writes lock
  /// the shared Hashtable's SyncRoot, and the enumeration members work on a sorted snapshot rather
  /// than on the live table.
  /// </summary>
  public class DataPipe : Component, IDictionary<DataPipeCell, string>, ICollection
  {
    /// <summary>
    /// Highest sheet number seen in a header record during the initial load. It is reset to -1 on
    /// each successful connect so that sheet 0 counts as progress.
    /// </summary>
    private static int _SheetLoadingIndex = -1;
    /// <summary>
    /// True from a successful connect until ReadData sees a header for a lower sheet than the
    /// current one, which marks the end of the server's first full pass.
    /// </summary>
    private static bool _LoadingServerData = false;
    /// <summary>
    /// Holds the unparsed tail of received text, a record missing its TAB or CR, so that the next
    /// packet can complete it.
    /// </summary>
    private static string buffer = "";

    /// <summary>
    /// Field separator between the locator and the value in every wire record.
    /// </summary>
    private const string TAB = "\t";
    /// <summary>
    /// Record terminator. ReadData treats text before it as one complete record.
    /// </summary>
    private const string CARRIAGE_RETURN = "\r";
    /// <summary>
    /// Character threshold for batching in AddEx. A batch is sent as soon as the builder grows past
    /// this length, so a single send can exceed it by up to one record.
    /// </summary>
    public const int BUFFER_OUT_SIZE = 64000;

    /// <summary>
    /// Seconds without received data after which CheckUpdate starts a reconnect.
    /// </summary>
    private const int UPDATE_TIME = 15;
    /// <summary>
    /// Wait between reconnect attempts in milliseconds, counted down in one-second sleeps.
    /// </summary>
    private const int RECONNECT_TIME = 15000;
    private const int CHECK_UPDATE_TIME = 10000;

    /// <summary>
    /// Reported handle. It stays 0 until the first successful connect event sets it to 1, and it is
    /// static, so it is shared across instances.
    /// </summary>
    private static int _SocketHandle;
    private bool readOnly;

    /// <summary>
    /// Shared cell table. Each constructor call replaces it, so all instances read and write the
    /// table created by the latest constructor.
    /// </summary>
    private static Hashtable dataPipeData;
    /// <summary>
    /// Sheet names, filled from header records (row 0, column 0) whose sheet index is within 0..19.
    /// Other indices are ignored.
    /// </summary>
    private static string[] sheetNames = new string[20];

    #region Publics

    public static string[] SheetNames
    {
      get { return sheetNames; }
    }
    #endregion

    #region DataPipeConnected
    /// <summary>
    /// Set by the connect and disconnect callbacks, not by ConnectToServer itself.
    /// </summary>
    private bool connected;

    public bool DataPipeConnected
    {
      get { return connected; }
      set { connected = value; }
    }
    #endregion

    #region TelvidorSocket
    private TCPClient _TelvidorSocket;
    public TCPClient TelvidorSocket
    {
      get
      {
        return _TelvidorSocket;
      }
    }

    #endregion

    #region Port
    private int _Port = 9091;
    public int Port
    {
      get { return _Port; }
      set { _Port = value; }
    }
    #endregion

    #region Host
    private string _Host = "127.0.0.1";
    public string Host
    {
      get { return _Host; }
      set { _Host = value; }
    }
    #endregion

    #region CountDownTime
    private int _CountDownTime = 0;
    public int CountDownTime
    {
      get { return _CountDownTime; }
      set { _CountDownTime = value; }
    }
    #endregion

    #region Client Identification

    #region UniqueIdentifier
    private string uniqueIdentifier = "";
    public string UniqueIdentifier
    {
      get { return uniqueIdentifier; }
      set { uniqueIdentifier = value; }
    }
    #endregion

    #region VersionString
    private string versionString = "";
    public string VersionString
    {
      get { return versionString; }
      set { versionString = value; }
    }
    #endregion

    #region ApplicationName
    private string applicationName = "";
    public string ApplicationName
    {
      get { return applicationName; }
      set { applicationName = value; }
    }
    #endregion

    #endregion

    /// <summary>
    /// Serializes the receive callback with CheckUpdate so that lastUpdate and the shared parse
    /// buffer are not read while a packet is being parsed.
    /// </summary>
    private object syncRoot = new object();

    /// <summary>
    /// Time of the last non-empty packet, compared with UPDATE_TIME by CheckUpdate.
    /// </summary>
    private DateTime lastUpdate;
    /// <summary>
    /// Created disabled in InitializeSocket. It is stopped on disconnect and before each
    /// auto-reconnect.
    /// </summary>
    private Timer updateTimer;

    /// <summary>
    /// Certificate settings are captured once in InitializeSocket and reused for each
    /// ConnectToServer, so a reconnect reloads the same certificate.
    /// </summary>
    private CertStoreTypes _certStoreType;
    private string _certStore;
    private string _certStorePassword;
    private string _certSubject;
    private string _certSha1Thumbprint;

    private bool _ConnectToSecureServer = false;
    public bool ConnectToSecureServer { get { return _ConnectToSecureServer; } }

    /// <summary>
    /// Guards the certificate load and the dedup fields used in InitializeSecureServer against
    /// concurrent connect attempts.
    /// </summary>
    private readonly object _initLock = new object();

    private DateTimeOffset _previousCertLoad = DateTimeOffset.MinValue;
    /// <summary>
    /// Sender of the last successful connect event. DisconnectFromServer calls Disconnect only when
    /// it is set.
    /// </summary>
    private object _Sender;

    #region Constructors
    public DataPipe()
    {
      // Replaces the static table for every instance, which drops any cells cached earlier.
      dataPipeData = new Hashtable(5000);
    }
    #endregion
    #region Socket Initialization
    public void InitializeSocket(bool isSecureServer, IDictionary<int, string> clientCertConfig)
    {
      bool isInitialized = true;
      // A null dictionary is rejected. Missing keys in it fall back to empty strings and store
      // type 0 through the extension getters.
      if (clientCertConfig == null) { throw new ArgumentNullException(nameof(clientCertConfig)); }

      // Each call creates a fresh socket, and events are attached to the new object only.
      _TelvidorSocket = new TCPClient();

      _TelvidorSocket.RuntimeLicense = "YOUR_IPWORKS_RUNTIME_LICENSE";
      _TelvidorSocket.OnConnected += new TCPClient.OnConnectedHandler(telvidorSocket_OnConnect);
      _TelvidorSocket.OnDisconnected += new TCPClient.OnDisconnectedHandler(telvidorSocket_OnDisconnect);
      _TelvidorSocket.OnDataIn += new TCPClient.OnDataInHandler(telvidorSocket_OnReceive);
      _TelvidorSocket.OnError += _TelvidorSocket_OnError;
      _TelvidorSocket.OnConnectionStatus += _TelvidorSocket_OnConnectionStatus;
      _TelvidorSocket.OnSSLStatus += _TelvidorSocket_OnSSLStatus;
      _TelvidorSocket.OnSSLServerAuthentication += _TelvidorSocket_OnSSLServerAuthentication;

      // Remembered so that ConnectToServer and AutoReconnect reload the certificate before every
      // connect.
      _ConnectToSecureServer = isSecureServer;

      _certStoreType = clientCertConfig.GetStoreType();
      _certStore = clientCertConfig.GetStoreName();
      _certStorePassword = clientCertConfig.GetStorePassword();
      _certSubject = clientCertConfig.GetSubjectName();
      _certSha1Thumbprint = clientCertConfig.GetCertificateSha1Thumbprint();

      if (isSecureServer)
      {
        isInitialized = InitializeSecureServer(_TelvidorSocket,
          _certStoreType, _certStore, _certSubject, _certStorePassword, _certSha1Thumbprint);
      }

      // When the secure setup fails, the method returns before updateTimer is created.
      if (!isInitialized) { return; }

      // Due time and period are both Infinite, so the timer does not fire until Change is called
      // with finite values.
      updateTimer = new Timer(CheckUpdate, null, Timeout.Infinite, Timeout.Infinite);
    }
    #endregion
    #region Client Public Methods
    public int ConnectToServer()
    {
      // The certificate is reloaded on each attempt. For a plain connection, any TLS settings are
      // cleared, but only while the socket is disconnected.
      if (_ConnectToSecureServer)
      {
        if (!InitializeSecureServer(_TelvidorSocket,
          _certStoreType, _certStore, _certSubject, _certStorePassword, _certSha1Thumbprint))
        {
          return -1;
        }
      }
      else
      {
        RemoveSecureServer();
      }
      try
      {
        // Detaching before attaching ensures repeated connects never stack duplicate handlers.
        AttachSocketHandlers();
        _TelvidorSocket.RemoteHost = _Host;
        _TelvidorSocket.RemotePort = _Port;
        _TelvidorSocket.Connect();
        // Returns the current handle, which is 0 until a connect event has succeeded at least once.
        return _SocketHandle;
      }
      catch (Exception ex)
      {
        string logMessage = $"Connection Status: {ex.Message}";
        // Connection exceptions are reported through IndicateLog as Critical and turned into -1,
        // which AutoReconnect uses as its retry signal.
        RaiseIndicateLogEvent(logMessage, LogEventType.Critical);
      }

      return -1;
    }

    /// <summary>
    /// Stores the new endpoint so that later parameterless calls and auto-reconnects use it. Unlike
    /// the parameterless overload, exceptions from Connect are not caught here.
    /// </summary>
    public int ConnectToServer(string Host, int Port)
    {
      _Host = Host;
      _Port = Port;
      if (_ConnectToSecureServer)
      {
        if (!InitializeSecureServer(_TelvidorSocket,
          _certStoreType, _certStore, _certSubject, _certStorePassword, _certSha1Thumbprint))
        {
          return -1;
        }
      }
      else
      {
        RemoveSecureServer();
      }

      AttachSocketHandlers();
      _TelvidorSocket.RemoteHost = _Host;
      _TelvidorSocket.RemotePort = _Port;
      _TelvidorSocket.Connect();
      return _SocketHandle;
    }

    public void DisconnectFromServer()
    {
      // _Sender is set only by a successful connect event, so Disconnect is skipped when no
      // connection was ever established.
      if (_Sender != null)
      {
        try
        {
          _TelvidorSocket.Disconnect();
        }
        catch (Exception) { }
      }

      if (_TelvidorSocket != null)
      {
        _TelvidorSocket.OnConnected -= new TCPClient.OnConnectedHandler(telvidorSocket_OnConnect);
        _TelvidorSocket.OnDisconnected -= new TCPClient.OnDisconnectedHandler(telvidorSocket_OnDisconnect);
        _TelvidorSocket.OnDataIn -= new TCPClient.OnDataInHandler(telvidorSocket_OnReceive);
        _TelvidorSocket.OnError -= new TCPClient.OnErrorHandler(_TelvidorSocket_OnError);
        _TelvidorSocket.OnConnectionStatus -= new TCPClient.OnConnectionStatusHandler(_TelvidorSocket_OnConnectionStatus);
        // Clears TLS settings and removes the SSL handlers, but only when the socket reports it is
        // not connected.
        RemoveSecureServer();
      }

      // Raised on every call, with the current handle and a loading flag of false, whether or not
      // a connection existed.
      if (Disconnected != null)
        Disconnected(this, new DPClientDisconnectEventArgs(_SocketHandle, false));
    }

    /// <summary>
    /// Sends one record built from the cell's string form, a TAB, the value and a CR. It does not
    /// touch the local table.
    /// </summary>
    public void UpdateDataPipeServer(DataPipeCell dataPipeCell, string data)
    {
      _TelvidorSocket.Send(EncodeStringForTransport(dataPipeCell + TAB + data + CARRIAGE_RETURN));
    }

    /// <summary>
    /// Writes an Int32 count and then, for each entry, the key text and the value as
    /// length-prefixed UTF-8 strings. Null values are written as empty strings. The file is created
    /// before the lock is taken.
    /// </summary>
    public static void SaveDataPipeDataToFile(string FileName)
    {
      FileStream ownerFile = File.Create(FileName);
      lock (dataPipeData.SyncRoot)
      {
        try
        {
          BinaryWriter writer = new BinaryWriter(ownerFile, Encoding.UTF8);
          writer.Write(dataPipeData.Count);
          foreach (DictionaryEntry entry in dataPipeData)
          {
            writer.Write(entry.Key.ToString());
            writer.Write((string)entry.Value ?? "");
          }
          writer.Flush();
        }
        finally
        {
          ownerFile.Close();
        }
      }
    }

    /// <summary>
    /// Reads the format written by SaveDataPipeDataToFile into a new table and swaps it in only
    /// after every entry has been read. A parse failure is swallowed and leaves the current table
    /// unchanged. A missing file throws from the FileStream constructor.
    /// </summary>
    public static void RestoreDataPipeDataFromFile(string FileName)
    {
      FileStream aFile = null;
      try
      {
        aFile = new FileStream(FileName, FileMode.Open, FileAccess.Read, FileShare.Read);
        lock (dataPipeData.SyncRoot)
        {
          try
          {
            BinaryReader reader = new BinaryReader(aFile, Encoding.UTF8);
            int count = reader.ReadInt32();
            Hashtable restoredData = new Hashtable(5000);
            for (int i = 0; i < count; i++)
            {
              DataPipeCell cell = DataPipeCell.Parse(reader.ReadString());
              restoredData[cell] = reader.ReadString();
            }
            dataPipeData = restoredData;
          }
          catch
          {
          }
        }
      }
      finally
      {
        if (aFile != null)
        {
          aFile.Close();
        }
      }
    }
    #endregion
    #region Dictionary Methods and Properties
    /// <summary>
    /// Getter returns an empty string for absent cells, so an absent cell and an empty value look
    /// the same. Setter stores the value locally, then sends it to the server outside the lock.
    /// </summary>
    public string this[DataPipeCell cell]
    {
      get
      {
        string data = "";
        lock (dataPipeData.SyncRoot)
        {
          if (dataPipeData.ContainsKey(cell))
            data = (string)dataPipeData[cell];
        }
        return data;
      }
      set
      {
        if (readOnly)
          throw new InvalidAccessException("The DataPipe client is readonly.");
        lock (dataPipeData.SyncRoot)
        {
          if (dataPipeData.ContainsKey(cell))
            dataPipeData[cell] = value;
          else
            dataPipeData.Add(cell, value);
        }
        UpdateDataPipeServer(cell, value);
      }
    }

    /// <summary>
    /// Behaves as an upsert rather than the usual dictionary Add: an existing key is overwritten
    /// instead of throwing, and the change is always sent to the server.
    /// </summary>
    public void Add(DataPipeCell key, string value)
    {
      if (readOnly)
        throw new InvalidAccessException("The DataPipe client is readonly.");
      DataPipeCell cell = key;
      string data = value;
      lock (dataPipeData.SyncRoot)
      {
        if (dataPipeData.ContainsKey(cell))
          dataPipeData[cell] = data;
        else
          dataPipeData.Add(cell, data);
      }
      UpdateDataPipeServer(cell, data);
    }

    [Obsolete("deprecated. Use AddEx(List<DataPipeCellValue> DataPipeCellValues)")]
    public void AddEx(ArrayList DataPipeCellValues)
    {
      StringBuilder stringbuilder = new StringBuilder();
      for (int i = 0; i < DataPipeCellValues.Count; i++)
      {
        if (DataPipeCellValues[i] is DataPipeCellValue)
        {
          DataPipeCell cell = (DataPipeCellValues[i] as DataPipeCellValue).Cell;
          string data = (DataPipeCellValues[i] as DataPipeCellValue).DataValue;
          stringbuilder.Append(cell);
          stringbuilder.Append(TAB);
          stringbuilder.Append(data);
          stringbuilder.Append(CARRIAGE_RETURN);
          lock (dataPipeData.SyncRoot)
          {
            if (dataPipeData.ContainsKey(cell))
              dataPipeData[cell] = data;
            else
              dataPipeData.Add(cell, data);
          }
          // Example: with 100-character records, the builder first exceeds 64000 after 641 records
          // (64100 characters), so that batch is sent and the builder is emptied.
          if (stringbuilder.Length > DataPipe.BUFFER_OUT_SIZE)
          {
            _TelvidorSocket.Send(EncodeStringForTransport(stringbuilder.ToString()));
            stringbuilder.Length = 0;
          }
        }
      }
      if (stringbuilder.Length > 0)
      {
        _TelvidorSocket.Send(EncodeStringForTransport(stringbuilder.ToString()));
      }
    }

    [Obsolete("deprecated. Use AddEx(List<DataPipeCellValue> DataPipeCellValues, bool pushUpdatesToDataPipeCells)")]
    public void AddEx(ArrayList DataPipeCellValues, bool pushUpdatesToDataPipeCells)
    {
      if (pushUpdatesToDataPipeCells)
      {
        this.AddEx(DataPipeCellValues);
      }
      else
      {
        StringBuilder stringbuilder = new StringBuilder();
        for (int i = 0; i < DataPipeCellValues.Count; i++)
        {
          if (DataPipeCellValues[i] is DataPipeCellValue)
          {
            DataPipeCell cell = (DataPipeCellValues[i] as DataPipeCellValue).Cell;
            string data = (DataPipeCellValues[i] as DataPipeCellValue).DataValue;
            stringbuilder.Append(cell);
            stringbuilder.Append(TAB);
            stringbuilder.Append(data);
            stringbuilder.Append(CARRIAGE_RETURN);
            if (stringbuilder.Length > DataPipe.BUFFER_OUT_SIZE)
            {
              _TelvidorSocket.Send(EncodeStringForTransport(stringbuilder.ToString()));
              stringbuilder.Length = 0;
            }
          }
        }
        if (stringbuilder.Length > 0)
        {
          _TelvidorSocket.Send(EncodeStringForTransport(stringbuilder.ToString()));
        }
      }
    }
    #region Generic AddEx
    /// <summary>
    /// Same batching as the ArrayList overload, without the type check. A null element throws when
    /// its Cell is read.
    /// </summary>
    public void AddEx(List<DataPipeCellValue> DataPipeCellValues)
    {
      StringBuilder stringbuilder = new StringBuilder();
      foreach (DataPipeCellValue dataPipeCellValueData in DataPipeCellValues)
      {
        DataPipeCell cell = dataPipeCellValueData.Cell;
        string data = dataPipeCellValueData.DataValue;
        stringbuilder.Append(cell);
        stringbuilder.Append(TAB);
        stringbuilder.Append(data);
        stringbuilder.Append(CARRIAGE_RETURN);
        lock (dataPipeData.SyncRoot)
        {
          if (dataPipeData.ContainsKey(cell))
            dataPipeData[cell] = data;
          else
            dataPipeData.Add(cell, data);
        }
        if (stringbuilder.Length > BUFFER_OUT_SIZE)
        {
          _TelvidorSocket.Send(EncodeStringForTransport(stringbuilder.ToString()));
          stringbuilder.Length = 0;
        }
      }
      if (stringbuilder.Length > 0)
      {
        _TelvidorSocket.Send(EncodeStringForTransport(stringbuilder.ToString()));
      }
    }

    /// <summary>
    /// Passing false sends records without updating the local table, so this[...] returns the old
    /// value until ReadData applies the server's copy.
    /// </summary>
    public void AddEx(List<DataPipeCellValue> DataPipeCellValues, bool pushUpdatesToDataPipeCells)
    {
      if (pushUpdatesToDataPipeCells)
      {
        this.AddEx(DataPipeCellValues);
      }
      else
      {
        StringBuilder stringbuilder = new StringBuilder();
        foreach (DataPipeCellValue dataPipeCellValueData in DataPipeCellValues)
        {
          DataPipeCell cell = dataPipeCellValueData.Cell;
          string data = dataPipeCellValueData.DataValue;
          stringbuilder.Append(cell);
          stringbuilder.Append(TAB);
          stringbuilder.Append(data);
          stringbuilder.Append(CARRIAGE_RETURN);
          if (stringbuilder.Length > BUFFER_OUT_SIZE)
          {
            _TelvidorSocket.Send(EncodeStringForTransport(stringbuilder.ToString()));
            stringbuilder.Length = 0;
          }
        }
        if (stringbuilder.Length > 0)
        {
          _TelvidorSocket.Send(EncodeStringForTransport(stringbuilder.ToString()));
        }
      }
    }

    #endregion
    public bool ContainsKey(DataPipeCell key)
    {
      bool containsKey = false;
      lock (dataPipeData.SyncRoot)
      {
        containsKey = dataPipeData.ContainsKey(key);
      }
      return containsKey;
    }

    /// <summary>
    /// Returns a new list sorted with DataPipeComparer, so changes made after the call are not
    /// reflected in it.
    /// </summary>
    public ICollection<DataPipeCell> Keys
    {
      get
      {
        List<DataPipeCell> keys = null;
        lock (dataPipeData.SyncRoot)
        {
          keys = new List<DataPipeCell>(dataPipeData.Count);
          foreach (DataPipeCell key in dataPipeData.Keys)
          {
            keys.Add(key);
          }
        }
        keys.Sort(new DataPipeComparer());
        return keys;
      }
    }

    /// <summary>
    /// Removing a cell also sends an empty value, which ReadData on other clients treats as a
    /// deletion. The send happens while the table lock is held.
    /// </summary>
    public bool Remove(DataPipeCell key)
    {
      if (readOnly)
        throw new InvalidAccessException("The DataPipe client is readonly.");
      bool result = false;
      lock (dataPipeData.SyncRoot)
      {
        if (result = dataPipeData.ContainsKey(key))
        {
          dataPipeData.Remove(key);
          UpdateDataPipeServer(key, "");
        }
      }
      return result;
    }

    /// <summary>
    /// Returns true only for a non-empty stored value, so a cell holding "" reports false, just
    /// like a missing one.
    /// </summary>
    public bool TryGetValue(DataPipeCell cell, out string value)
    {
      value = "";
      lock (dataPipeData.SyncRoot)
      {
        if (dataPipeData.ContainsKey(cell))
          value = (string)dataPipeData[cell];
      }
      return value != "";
    }

    /// <summary>
    /// Values are in the same comparer order as Keys, but each property takes its own snapshot, so
    /// the two can differ if the table changes between calls.
    /// </summary>
    public ICollection<string> Values
    {
      get
      {
        string[] values = null;
        lock (dataPipeData.SyncRoot)
        {
          List<DataPipeCell> keys = new List<DataPipeCell>(dataPipeData.Count);
          foreach (DataPipeCell key in dataPipeData.Keys)
          {
            keys.Add(key);
          }
          keys.Sort(new DataPipeComparer());
          values = new string[keys.Count];
          for (int i = 0; i < keys.Count; i++)
          {
            values[i] = (string)dataPipeData[keys[i]];
          }
        }
        return values;
      }
    }

    /// <summary>
    /// The explicit interface indexer repeats the public indexer's behaviour, including the server
    /// send on set.
    /// </summary>
    string IDictionary<DataPipeCell, string>.this[DataPipeCell key]
    {
      get
      {
        string data = "";
        lock (dataPipeData.SyncRoot)
        {
          if (dataPipeData.ContainsKey(key))
            data = (string)dataPipeData[key];
        }
        return data;
      }
      set
      {
        if (readOnly)
          throw new InvalidAccessException("The DataPipe client is readonly.");
        lock (dataPipeData.SyncRoot)
        {
          if (dataPipeData.ContainsKey(key))
            dataPipeData[key] = value;
          else
            dataPipeData.Add(key, value);
        }
        UpdateDataPipeServer(key, value);
      }
    }

    public void Add(KeyValuePair<DataPipeCell, string> item)
    {
      this.Add(item.Key, item.Value);
    }

    /// <summary>
    /// Sends an empty value for every cell in sorted order before clearing the local table. Cells
    /// added between the snapshot and the Clear are dropped locally without being sent.
    /// </summary>
    public void Clear()
    {
      DataPipeDataStruct[] sortedCells = SortHashTableByLocators();
      for (int i = 0; i < sortedCells.Length; i++)
      {
        UpdateDataPipeServer(sortedCells[i].Locator, "");
      }
      lock (dataPipeData.SyncRoot)
      {
        dataPipeData.Clear();
      }
    }

    /// <summary>
    /// Matches only when the key exists and the stored string equals the given value by ordinal
    /// comparison.
    /// </summary>
    public bool Contains(KeyValuePair<DataPipeCell, string> item)
    {
      bool contains=false;
      lock (dataPipeData.SyncRoot)
      {
        if (dataPipeData.ContainsKey(item.Key))
          contains= (string)dataPipeData[item.Key] == item.Value;
      }
      return contains;
    }

    /// <summary>
    /// Copies the sorted snapshot. The array must have room from arrayIndex for Count entries,
    /// otherwise indexing throws part-way through.
    /// </summary>
    public void CopyTo(KeyValuePair<DataPipeCell, string>[] array, int arrayIndex)
    {
      DataPipeDataStruct[] dataPipeData = SortHashTableByLocators();
      for (int i = 0; i < dataPipeData.Length; i++)
      {
        array[i + arrayIndex] = new KeyValuePair<DataPipeCell,string>(dataPipeData[i].Locator, dataPipeData[i].Data);
      }
    }

    public int Count
    {
      get
      {
        int result = 0;
        lock (dataPipeData.SyncRoot)
        {
          result = dataPipeData.Count;
        }
        return result;
      }
    }

    public bool IsReadOnly
    {
      get { return readOnly; }
    }

    public bool Remove(KeyValuePair<DataPipeCell, string> item)
    {
      return this.Remove(item.Key);
    }

    /// <summary>
    /// The enumerator walks a sorted copy taken at this call, so the live table may be changed
    /// during enumeration.
    /// </summary>
    public IEnumerator<KeyValuePair<DataPipeCell, string>> GetEnumerator()
    {
      return new DataPipeEnumerator(SortHashTableByLocators());
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return new DataPipeEnumerator(SortHashTableByLocators());
    }

    public void CopyTo(Array array, int index)
    {
      DataPipeDataStruct[] dataPipeData = SortHashTableByLocators();
      for (int i = 0; i < dataPipeData.Length; i++)
      {
        array.SetValue(new KeyValuePair<DataPipeCell, string>(dataPipeData[i].Locator, dataPipeData[i].Data), i + index);
      }
    }

    public bool IsSynchronized
    {
      get { return true; }
    }

    [Obsolete]
    public object SyncRoot
    {
      get { return new object(); }
    }
    #endregion

    #region New events

    /// <summary>
    /// Raised on the socket's receive thread while the syncRoot lock is held.
    /// </summary>
    public event EventHandler<DPClientReceiveEventArgs> DataReceived;
    public event EventHandler<DPClientDisconnectEventArgs> Disconnected;
    public event EventHandler<DPClientConnectEventArgs> Connected;
    /// <summary>
    /// Raised with a null sender during auto-reconnect: once per second with the remaining seconds,
    /// then once with true and 0 after success.
    /// </summary>
    public event EventHandler<DPClientConnectionStatus> ReconnectStatus;
    public event EventHandler<EventArgs> HeartBeatReceived;
    public event EventHandler<DPClientLogEvent> IndicateLog;
    #endregion
    #region Socket events

    private void telvidorSocket_OnConnect(object sender, TCPClientConnectedEventArgs e)
    {
      // A StatusCode of 0 means the connect succeeded. Any other value leaves the client
      // disconnected and only raises Connected with false.
      if (e.StatusCode == 0)
      {
        connected = true;
        _LoadingServerData = true;
        _SheetLoadingIndex = -1;
        // The cache is emptied because the server resends its data after connecting, and ReadData
        // treats that resend as the initial load.
        lock (dataPipeData.SyncRoot)
        {
          dataPipeData.Clear();
        }
        try
        {
          // Identification record sent first on each connection: the tag ID followed by the
          // identifier, application name and version, separated by TABs and ended with CR.
          byte[] data = EncodeStringForTransport("ID\t" + uniqueIdentifier + "\t" + applicationName + "\t" + versionString + "\r");
          _TelvidorSocket.Send(data);
          var log = string.Format("Connection Status: Connected to DataPipe Server[{0}:{1}]", _TelvidorSocket.RemoteHost, _TelvidorSocket.RemotePort);
          RaiseIndicateLogEvent(log, LogEventType.Information);
        }
        catch (Exception) { } // Ignore exceptions
        _Sender = sender;
        _SocketHandle = 1;
      }
      else
      {
        connected = false;
      }

      if (Connected != null)
      {
        // Raised for both success and failure, with handle 1 in either case.
        Connected(this, new DPClientConnectEventArgs(1, connected));
      }
    }

    private void telvidorSocket_OnDisconnect(object sender, TCPClientDisconnectedEventArgs e)
    {
      connected = false;
      // -1 is Timeout.Infinite, so this stops the stale-data timer. updateTimer must exist here,
      // which requires InitializeSocket to have completed.
      updateTimer.Change(-1, -1);

      if (Disconnected != null)
        Disconnected(this, new DPClientDisconnectEventArgs(1, _LoadingServerData));

      RemoveSecureServer();
    }

    private void telvidorSocket_OnReceive(object sender, nsoftware.IPWorks.TCPClientDataInEventArgs e)
    {
      if (!string.IsNullOrEmpty(e.Text))
      {
        lock (syncRoot)
        {
          // Captured before parsing because ReadData may end the load phase part-way through this
          // packet.
          bool loadingServerData = _LoadingServerData;
          // Prepends the tail left by the previous packet. ReadData clears the buffer first and
          // refills it with any new incomplete tail.
          List<DataPipeDataStruct> data = ReadData(buffer + e.Text);
          lastUpdate = DateTime.Now;
          if (data.Count > 0 && DataReceived != null)
          {
            DataReceived(this, new DPClientReceiveEventArgs(1, data, _LoadingServerData));
          }
          // When this packet ended the load phase, ReadData stops at that header and keeps the
          // rest in the buffer. It is parsed here so that its records arrive in a second
          // DataReceived marked as not loading.
          if (buffer != "" && loadingServerData && !_LoadingServerData)
          {
            data = ReadData(buffer);
            if (data.Count > 0 && DataReceived != null)
            {
              DataReceived(this, new DPClientReceiveEventArgs(1, data, _LoadingServerData));
            }
          }
        }
      }
    }

    #endregion

    #region Helper Methods

    private void UpdateDataPipeServer(DataPipeDataStruct dataPipeCellStruct)
    {
      _TelvidorSocket.Send(EncodeStringForTransport(dataPipeCellStruct.ToString()));
    }

    /// <summary>
    /// Parses complete "locator TAB value CR" records and returns the cells that changed. Example:
    /// "S1R2C3\tabc\rS1R2" yields one record, and "S1R2" is kept in the buffer for the next packet.
    /// </summary>
    private List<DataPipeDataStruct> ReadData(string data)
    {
      buffer = "";

      List<DataPipeDataStruct> dataPipeCellStructs = new List<DataPipeDataStruct>();
      int pos = 0;

      // The whole parse holds the table lock, so readers never see a packet half applied.
      lock (dataPipeData.SyncRoot)
      {
        while (pos < data.Length)
        {
          int newPos = data.IndexOf("\t", pos);
          if (newPos == -1)
          {
            buffer = data.Substring(pos);
            break;
          }
          string locator = data.Substring(pos, newPos - pos);
          int dataStart = newPos + 1;
          newPos = data.IndexOf("\r", dataStart);
          string aData = "";
          if (newPos == -1)
          {
            buffer = data.Substring(pos);
            break;
          }
          aData = data.Substring(dataStart, newPos - dataStart);
          pos = newPos + 1;

          // A locator without S, R and C in that order throws. Records already applied stay in the
          // table, and the remaining text is discarded because the buffer was cleared.
          if (LocatorHasCorrectOrder(locator))
          {
            DataPipeCell cell = DataPipeCell.Parse(locator);
            // Row 0, column 0 is a header record: its value becomes the sheet name, it raises
            // HeartBeatReceived, and it drives the load-phase tracking instead of being stored.
            if (cell.Row == 0 && cell.Column == 0)
            {
              if (cell.Sheet >= 0 && cell.Sheet < sheetNames.Length)
              {
                sheetNames[cell.Sheet] = aData;
              }

              if (HeartBeatReceived != null)
              {
                HeartBeatReceived(this, new EventArgs());
              }

              if (_LoadingServerData)
              {
                // Headers arrive in rising sheet order during the load. A lower sheet (for example
                // 0 after 0, 1, 2) means the server has started its next pass, so loading ends and
                // the rest is buffered.
                if (cell.Sheet < _SheetLoadingIndex)
                {
                  _LoadingServerData = false;
                  buffer = data.Substring(pos);
                  break;
                }
                else if (_SheetLoadingIndex != cell.Sheet)
                {
                  _SheetLoadingIndex = cell.Sheet;
                }
              }
            }
            else if (!dataPipeData.ContainsKey(cell))
            {
              // An empty value for an unknown cell is neither stored nor reported.
              if (aData != "")
              {
                dataPipeData.Add(cell, aData);
                dataPipeCellStructs.Add(new DataPipeDataStruct(cell, aData));
              }
            }
            else
            {
              // An empty value for a known cell deletes it locally but is still reported, with an
              // empty value, so listeners can clear it.
              if (aData == "")
              {
                dataPipeData.Remove(cell);
              }
              else
              {
                dataPipeData[cell] = aData;
              }
              dataPipeCellStructs.Add(new DataPipeDataStruct(cell, aData));
            }
          }
          else
          {
            throw new Exception("Invalid Locator String Format");
          }
        }
      }
      return dataPipeCellStructs;
    }

    private void CheckUpdate(object state)
    {
      bool shouldReconnect = false;
      lock (syncRoot)
      {
        // Compares the time since the last received packet with UPDATE_TIME. For example, 16
        // seconds of silence triggers a reconnect and 14 does not.
        shouldReconnect = DateTime.Now.Subtract(lastUpdate).TotalSeconds >= UPDATE_TIME;
      }

      if (shouldReconnect)
      {
        // Disables the timer before the blocking reconnect loop so that no further callbacks run
        // while it is retrying.
        updateTimer.Change(-1, -1);
        AutoReconnect();
      }
    }

    private void AutoReconnect()
    {
      // Tears down the current connection and raises Disconnected before retrying.
      DisconnectFromServer();
      // The parameterless ConnectToServer returns -1 when the certificate load, the endpoint
      // setting or the connect fails.
      while (this.ConnectToServer() == -1)
      {
        // Waits RECONNECT_TIME / 1000 = 15 one-second steps between attempts, reporting 15 down to
        // 1 remaining seconds.
        for (int i = RECONNECT_TIME / 1000; i > 0; i--)
        {
          if (ReconnectStatus != null)
            ReconnectStatus(null, new DPClientConnectionStatus(false, i));
          Thread.Sleep(1000);
        }
      }
      // Reached only after a connect attempt returns a value other than -1.
      if (ReconnectStatus != null)
        ReconnectStatus(null, new DPClientConnectionStatus(true, 0));
    }

    /// <summary>
    /// Checks only that the first S comes before the first R and that R comes before the first C.
    /// For example, "S1R2C3" passes, while "R2S1C3" fails because R is at 0 and S is at 2.
    /// </summary>
    private static bool LocatorHasCorrectOrder(string Locator)
    {
      int sheetpos = Locator.IndexOf("S", 0, Locator.Length);
      int rowpos = Locator.IndexOf("R", 0, Locator.Length);
      int colpos = Locator.IndexOf("C", 0, Locator.Length);
      if ((sheetpos == -1) || (rowpos == -1) || (colpos == -1))
        return false;
      if (rowpos <= sheetpos)
        return false;
      if (colpos <= rowpos)
        return false;
      return true;
    }

    /// <summary>
    /// Builds a sorted copy of the shared table under its lock. The enumerator, CopyTo and Clear
    /// all work from this copy.
    /// </summary>
    private static DataPipeDataStruct[] SortHashTableByLocators()
    {
      DataPipeDataStruct[] dataPipeData = null;
      lock (DataPipe.dataPipeData.SyncRoot)
      {
        List<DataPipeCell> keys = new List<DataPipeCell>(DataPipe.dataPipeData.Count);
        foreach (DataPipeCell key in DataPipe.dataPipeData.Keys)
        {
          keys.Add(key);
        }
        keys.Sort(new DataPipeComparer());
        dataPipeData = new DataPipeDataStruct[keys.Count];
        for (int i = 0; i < dataPipeData.Length; i++)
        {
          dataPipeData[i] = new DataPipeDataStruct(keys[i], (string)DataPipe.dataPipeData[keys[i]]);
        }
      }
      return dataPipeData;
    }

    private bool InitializeSecureServer(TCPClient socket,
      CertStoreTypes storeType,
      string certStoreName,
      string subjectName,
      string certStorePassword,
      string sha1Thumbprint)
    {
      // Without a socket, the secure setup fails and the caller returns -1 or skips creating the
      // timer.
      if (socket == null) { return false; }
      Certificate cert;

      lock (_initLock)
      {
        string logMessage;

        if (!ClientCertHelper.LoadClientCertificate(storeType, certStoreName,
            subjectName, certStorePassword, sha1Thumbprint, out cert, out logMessage))
        {
          logMessage = $"Client certificate not found: {logMessage}";
          // A failure message is posted once until a different message is posted, so repeated
          // reconnect attempts do not flood the event log with the same text.
          if (string.Compare(_lastCertMessagePosted, logMessage) != 0)
          {
            RaiseIndicateLogForWindowsEventLog(logMessage, LogEventType.Critical);
            _lastCertMessagePosted = logMessage;
          }
          return false;
        }

        // "G" gives the enum member name. The user and machine stores are replaced by the names of
        // the matching Windows certificate store locations.
        string storeLocation = storeType.ToString("G");

        if (storeType == CertStoreTypes.cstUser)
        {
          storeLocation = "CurrentUser";
        }
        else if (storeType == CertStoreTypes.cstMachine)
        {
          storeLocation = "LocalMachine";
        }

        logMessage = $"Client certificate found." +
          $"SubjectName: {subjectName} from {storeLocation}\\{certStoreName} Thumbprint: {sha1Thumbprint}";

        // Suppresses the second identical success message once. The load in InitializeSocket posts
        // it, and the load in the first ConnectToServer repeats it silently. After that, a repeat
        // is posted only if a different message, such as a failure, was posted in between.
        if (logMessage == _previousCertLoadMessage && !_oneCall)
        {
          _oneCall = true;
        }
        else if (string.Compare(_lastCertMessagePosted, logMessage) != 0)
        {
          RaiseIndicateLogForWindowsEventLog(logMessage, LogEventType.Information);
          _lastCertMessagePosted = logMessage;
        }

        _previousCertLoadMessage = logMessage;

        // Implicit mode starts TLS as soon as the TCP connection opens, using the loaded client
        // certificate.
        socket.SSLEnabled = true;
        socket.SSLCert = cert;
        socket.SSLStartMode = TCPClientSSLStartModes.sslImplicit;
        socket.Config("SSLEnabledProtocols=15360");
      }

      return true;
    }

    private void RemoveSecureServer()
    {
      // Settings are only changed while the socket is not connected. On a live connection, this
      // call leaves TLS and the SSL handlers in place.
      if (_TelvidorSocket != null && !_TelvidorSocket.Connected)
      {
        _TelvidorSocket.SSLStartMode = TCPClientSSLStartModes.sslNone;
        _TelvidorSocket.SSLCert = null;
        _TelvidorSocket.OnSSLServerAuthentication -= _TelvidorSocket_OnSSLServerAuthentication;
        _TelvidorSocket.OnSSLStatus -= _TelvidorSocket_OnSSLStatus;
      }
    }

    /// <summary>
    /// Removing each handler before adding it keeps exactly one subscription per event, however
    /// many times connect is called. SSL handlers are not part of this set.
    /// </summary>
    private void AttachSocketHandlers()
    {
      _TelvidorSocket.OnConnected -= new TCPClient.OnConnectedHandler(telvidorSocket_OnConnect);
      _TelvidorSocket.OnDisconnected -= new TCPClient.OnDisconnectedHandler(telvidorSocket_OnDisconnect);
      _TelvidorSocket.OnDataIn -= new TCPClient.OnDataInHandler(telvidorSocket_OnReceive);
      _TelvidorSocket.OnError -= new TCPClient.OnErrorHandler(_TelvidorSocket_OnError);
      _TelvidorSocket.OnConnectionStatus -= new TCPClient.OnConnectionStatusHandler(_TelvidorSocket_OnConnectionStatus);
      _TelvidorSocket.OnConnected += new TCPClient.OnConnectedHandler(telvidorSocket_OnConnect);
      _TelvidorSocket.OnDisconnected += new TCPClient.OnDisconnectedHandler(telvidorSocket_OnDisconnect);
      _TelvidorSocket.OnDataIn += new TCPClient.OnDataInHandler(telvidorSocket_OnReceive);
      _TelvidorSocket.OnError += new TCPClient.OnErrorHandler(_TelvidorSocket_OnError);
      _TelvidorSocket.OnConnectionStatus += new TCPClient.OnConnectionStatusHandler(_TelvidorSocket_OnConnectionStatus);
    }

    /// <summary>
    /// The dedup state for certificate log messages is read and written only inside the _initLock
    /// block in InitializeSecureServer.
    /// </summary>
    private string _previousCertLoadMessage;
    private bool _oneCall;
    private string _lastCertMessagePosted;

    private void _TelvidorSocket_OnSSLServerAuthentication(object sender, TCPClientSSLServerAuthenticationEventArgs e)
    {
      var logMessage = string.Format("Connection Status: {0} Cert Subject {1} Cert Issuer {2} Accept {3}",
          e.Status, e.CertSubject, e.CertIssuer,
          e.Accept);
      RaiseIndicateLogEvent(logMessage, LogEventType.Information);
      Trace.TraceInformation(logMessage);
    }

    private void _TelvidorSocket_OnSSLStatus(object sender, TCPClientSSLStatusEventArgs e)
    {
      // SSL status messages containing "bytes of" are not logged. A null message is ignored.
      if (e.Message != null && e.Message.IndexOf("bytes of") == -1)
      {
        string logMessage = string.Format("Connection Status: {0}",
          e.Message);
        RaiseIndicateLogEvent(logMessage, LogEventType.Information);
        Trace.TraceInformation(logMessage);
      }
    }

    private void _TelvidorSocket_OnError(object sender, TCPClientErrorEventArgs e)
    {
      string logMessage = string.Format("Connection Status: {0}. Error Code :{1}",
        e.Description, e.ErrorCode);
      RaiseIndicateLogEvent(logMessage, LogEventType.Critical);
      Trace.TraceInformation(logMessage);
    }

    private void _TelvidorSocket_OnConnectionStatus(object sender, TCPClientConnectionStatusEventArgs e)
    {
      string logMessage = string.Format("Connection Status: {0} Description: {1}. Status Code: {2}",
        e.ConnectionEvent, e.Description, e.StatusCode);
      RaiseIndicateLogEvent(logMessage, LogEventType.Information);
      Trace.TraceInformation(logMessage);
    }

    /// <summary>
    /// Encodes the string for transport to server
    /// </summary>
    /// <param name="dpsData">data to transport</param>
    /// <returns>encoded data as UTF-8 bytes</returns>
    private byte[] EncodeStringForTransport(string dpsData)
    {
      return System.Text.Encoding.UTF8.GetBytes(dpsData);
    }

    #region Log events
    private void RaiseIndicateLogEvent(string log, LogEventType type)
    {
      // Copying the delegate first means a listener that unsubscribes between the null check and
      // the call cannot cause a null invocation.
      var handler = IndicateLog;
      if (handler != null)
        handler(this, new DPClientLogEvent(log, type));
    }

    /// <summary>
    /// Same as RaiseIndicateLogEvent, but it marks the entry for the Windows event log. It is used
    /// only for certificate load results.
    /// </summary>
    private void RaiseIndicateLogForWindowsEventLog(string log, LogEventType type)
    {
      var handler = IndicateLog;
      if (handler != null)
        handler(this, new DPClientLogEvent(log, type)
        {
          ShouldLogOnWindowsEventLog = true
        });
    }
    #endregion

    #endregion
  }
}
