/*
 * Queues service app events as JSON and sends them from one background thread to a Service Bus
 * topic. In normal state the events wait in memory and go out oldest first. After a failed send
 * the sender enters an error state: the events go to numbered files in a ServiceAppEvents folder,
 * and the thread retries those files until all are sent. Files left by an earlier run are picked
 * up at construction. AppEventsLock guards the lists, the state and the file counter; EventProcess
 * wakes the thread, and EventStop, set by Dispose, ends it.
 */
using System;
using System.IO;
using NoahServerLib;
using System.Threading;
using NoahServerPublic.Model;
using Microsoft.ServiceBus;
using System.Collections.Generic;
using Microsoft.ServiceBus.Messaging;
using Newtonsoft.Json;

namespace NoahServerCore.Mobile
{
  /// <summary>
  /// Object that sends service app events to broker service bus for on-premise hosts
  /// </summary>
  public class ServiceAppSender : IDisposable
  {
    /// <summary>
    /// Sent as the "Version" property of every message.
    /// </summary>
    int Version = 2;
    String ConnectionString;
    string RemoteHostName;

    object AppEventsLock;
    List<string> AppEvents;
    List<String> AppEventsFiles;
    AutoResetEvent EventStop;
    AutoResetEvent EventProcess;
    WaitHandle[] ThreadEvents;
    /// <summary>
    /// Milliseconds between retries in error state, taken from TopicErrorRetryTime.
    /// </summary>
    int WaitErrorState;
    /// <summary>
    /// Infinite: in normal state the thread sleeps until EventProcess or EventStop is set.
    /// </summary>
    int WaitTimeout;
    bool ErrorState;
    /// <summary>
    /// The next file number. It starts past the highest number found on disk.
    /// </summary>
    int NextFileNo;
    string ServiceAppPath;
    const string FileExtension = ".json";

    public ServiceAppSender(string remoteHostName, string sbNameSpaceMessaginge, String topicName, String topicNamePolicySendKey, String topicSendKey)
    {
      RemoteHostName = remoteHostName;
      ConnectionString = "Endpoint=" + ServiceBusEnvironment.CreateServiceUri("sb", sbNameSpaceMessaginge, string.Empty)
        + ";SharedAccessKeyName=" + topicNamePolicySendKey + ";SharedAccessKey=" + topicSendKey + ";EntityPath=" + topicName;
      AppEventsLock = new object();
      AppEvents = new List<string>();
      AppEventsFiles = new List<string>();
      EventStop = new AutoResetEvent(false);
      EventProcess = new AutoResetEvent(false);
      // The order matters: WaitAny returns index 0 for EventStop, which ends the thread's loop.
      ThreadEvents = new WaitHandle[] { EventStop, EventProcess };
      WaitErrorState = CoreUtil.ServerSettings.Instance.TopicErrorRetryTime;
      WaitTimeout = Timeout.Infinite;
      ServiceAppPath = Path.Combine(CoreUtil.ServerSettings.Instance.SettingsPath, "ServiceAppEvents");
      Directory.CreateDirectory(ServiceAppPath);
      // Runs before the thread starts, so the thread's first wait already sees leftover files and
      // the error state.
      CheckForUnsendtEvents();
      var thread = new Thread(SendEventThread);
      thread.IsBackground = true;
      thread.Name = "ServiceAppSender";
      thread.Start();
    }

    /// <summary>
    /// Sets the state to Normal after an error was detected.
    /// Try to send all data that is contained in the queue.
    /// </summary>
    private void SetNormalState()
    {
      lock (AppEventsLock)
        ErrorState = false;
      // Wakes the thread, so events queued in memory meanwhile go out without further waiting.
      EventProcess.Set();
    }

    /// <summary>
    /// Set queue to Error state. In this state, all events will
    /// be written to file and not placed at ther queue.
    /// </summary>
    private void SetErrorState()
    {
      lock (AppEventsLock)
      {
        ErrorState = true;
        // Done under the lock, so no SendEvent can queue in memory between the state change and
        // the flush. The failed event is still first in AppEvents and gets the lowest new file
        // number.
        WriteAppEventsToFile();
      }
    }

    /// <summary>
    /// If directory reaches a specific file to many files, the oldest one
    /// will be deleted.
    /// </summary>
    private void DeleteOldFiles()
    {
      // no keep time (0): the files are kept until they are sent
      int keepFilesTime = CoreUtil.ServerSettings.Instance.TopicKeepFilesTime;
      if (keepFilesTime <= 0)
        return;
      // The keep time is in milliseconds: for example, 86400000 keeps only files written within
      // the last day.
      DateTime oldest = DateTime.UtcNow.AddMilliseconds(-keepFilesTime);
      lock (AppEventsLock)
      {
        foreach (string file in AppEventsFiles.ToArray())
        {
          if (File.GetLastWriteTimeUtc(file) < oldest)
            DeleteEventFile(file);
        }
      }
    }

    private void CheckForUnsendtEvents()
    {
      lock (AppEventsLock)
      {
        foreach (string file in Directory.GetFiles(ServiceAppPath, "*" + FileExtension))
        {
          int no;
          // Only names that parse as int count. For example, 0000000003.json and 0000000007.json
          // make NextFileNo 8.
          if (int.TryParse(Path.GetFileNameWithoutExtension(file), out no))
          {
            AppEventsFiles.Add(file);
            NextFileNo = Math.Max(NextFileNo, no + 1);
          }
        }
        // An ordinal sort gives numeric order, because every name is padded to the same width.
        AppEventsFiles.Sort(StringComparer.Ordinal);
        if (AppEventsFiles.Count > 0)
        {
          // Leftover files start the sender in error state and wake the thread, so they are sent
          // before any new event.
          ErrorState = true;
          EventProcess.Set();
        }
      }
    }

    /// <summary>
    /// Method to write a JSON string representing a ServiceApp event
    /// to a file. This is necessary if the event message sender is
    /// not able to reach the message queue.
    /// </summary>
    /// <param name="eventJSON">ServiceApp event in JSON format</param>
    private string WriteEventToFile(string eventJSON)
    {
      // D10 pads the number: 42 gives 0000000042.json.
      string fileName = Path.Combine(ServiceAppPath, NextFileNo.ToString("D10") + FileExtension);
      NextFileNo++;
      File.WriteAllText(fileName, eventJSON);
      return fileName;
    }

    private string ReadEventFromFile(string fileName)
    {
      return File.ReadAllText(fileName);
    }

    private void DeleteEventFile(string fileName)
    {
      File.Delete(fileName);
      lock (AppEventsLock)
        AppEventsFiles.Remove(fileName);
    }

    private void WriteAppEventsToFile()
    {
      lock (AppEventsLock)
      {
        // Keeps the memory order, so the file numbers follow the sending order.
        foreach (string eventJSON in AppEvents)
          AppEventsFiles.Add(WriteEventToFile(eventJSON));
        AppEvents.Clear();
      }
    }

    private ServiceAppEvent Deserialize(string jsonEvent)
    {
      return JsonConvert.DeserializeObject<ServiceAppEvent>(jsonEvent);
    }

    private void SendEvents(TopicClient topicClient)
    {
      while (true)
      {
        string eventJSON;
        lock (AppEventsLock)
        {
          if (ErrorState || AppEvents.Count == 0)
            return;
          // Peeks rather than removes: the event leaves the list only after Send succeeds. The
          // send runs outside the lock, so SendEvent is not blocked meanwhile.
          eventJSON = AppEvents[0];
        }
        try
        {
          topicClient.Send(CreateBrokeredMessageWithProperties(eventJSON));
        }
        catch (Exception ex)
        {
          NoahLogger.log.Warn("ServiceAppSender: the topic is not reached, events are kept in " + ServiceAppPath + ": " + ex.Message);
          SetErrorState();
          return;
        }
        lock (AppEventsLock)
          AppEvents.Remove(eventJSON);
      }
    }

    private void TrySendFileEvents(TopicClient topicClient)
    {
      string[] files;
      lock (AppEventsLock)
        files = AppEventsFiles.ToArray();
      // Oldest first; the first failure stops the pass and leaves that file and later ones for the
      // next retry.
      foreach (string file in files)
      {
        try
        {
          topicClient.Send(CreateBrokeredMessageWithProperties(ReadEventFromFile(file)));
        }
        catch (Exception ex)
        {
          NoahLogger.log.Debug("ServiceAppSender: the topic is not reached yet: " + ex.Message);
          return;
        }
        DeleteEventFile(file);
      }
      // Reached only when every file of the snapshot was sent and deleted.
      SetNormalState();
    }

    private BrokeredMessage CreateBrokeredMessageWithProperties(string json)
    {
      ServiceAppEvent sae = Deserialize(json);
      var message = new BrokeredMessage(json);
      // With an empty EventId the message keeps the MessageId that the library assigns.
      if (sae.EventId != Guid.Empty)
        message.MessageId = sae.EventId.ToString();
      message.Label = sae.EventType;
      message.Properties["Version"] = Version;
      message.Properties["RemoteHostName"] = RemoteHostName;
      message.Properties["EventType"] = sae.EventType;
      message.Properties["ModuleId"] = sae.ModuleId;
      return message;
    }

    private void SendEventThread()
    {
      TopicClient topicClient = TopicClient.CreateFromConnectionString(ConnectionString);
      try
      {
      while (true)
      {
        bool errorState;
        lock (AppEventsLock)
          errorState = ErrorState;
        // A timeout returns WaitHandle.WaitTimeout, not 0, so in error state a retry also runs
        // when no signal came.
        if (WaitHandle.WaitAny(ThreadEvents, errorState ? WaitErrorState : WaitTimeout) == 0)
          break;
        lock (AppEventsLock)
          errorState = ErrorState;
        if (errorState)
        {
          // after the retry time: old files go, the others are sent when the topic is back
          DeleteOldFiles();
          TrySendFileEvents(topicClient);
        }
        else
          SendEvents(topicClient);
      }
      // After a stop, unsent in-memory events are written to files, where the next run's
      // CheckForUnsendtEvents finds them.
      WriteAppEventsToFile();
      }
      catch (Exception ex)
      {
        NoahLogger.log.Error("ServiceAppSender: the sending thread ended", ex);
      }
      topicClient.Close();
    }

    public void SendEvent(ServiceAppEvent sae)
    {
      string eventJSON = JsonConvert.SerializeObject(sae);
      lock (AppEventsLock)
      {
        // In error state a new event goes straight to a file, numbered after all older ones.
        if (ErrorState)
          AppEventsFiles.Add(WriteEventToFile(eventJSON));
        else
          AppEvents.Add(eventJSON);
      }
      // Set outside the lock. Several sets before the thread wakes give one wake, and SendEvents
      // then drains the whole list.
      EventProcess.Set();
    }

    #region IDisposable Support
    private bool disposedValue = false;

    protected virtual void Dispose(bool disposing)
    {
      if (!disposedValue)
      {
        // Only signals the thread and does not wait for it to finish.
        if (disposing)
          EventStop.Set();
        disposedValue = true;
      }
    }

    public void Dispose()
    {
      Dispose(true);
    }
    #endregion
  }
}
