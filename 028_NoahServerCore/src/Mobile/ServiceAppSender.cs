using System;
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
  public class ServiceAppSender
  {
    int Version = 2;
    String ConnectionString;
    string RemoteHostName;

    /// <summary>
    /// AppEventsLock guards AppEvents and AppEventsFiles, which the sending thread and callers of
    /// SendEvent can both touch.
    /// </summary>
    object AppEventsLock;
    List<string> AppEvents;
    List<String> AppEventsFiles;
    AutoResetEvent EventStop;
    AutoResetEvent EventProcess;
    /// <summary>
    /// The stop and process events are held together so the sending thread can wait on either of
    /// them in one call.
    /// </summary>
    WaitHandle[] ThreadEvents;
    int WaitErrorState;
    int WaitTimeout;
    bool ErrorState;
    int NextFileNo;
    string ServiceAppPath;

    public ServiceAppSender(string remoteHostName, string sbNameSpaceMessaginge, String topicName, String topicNamePolicySendKey, String topicSendKey)
    {
    }

    /// <summary>
    /// Sets the state to Normal after an error was detected.
    /// Try to send all data that is contained in the queue.
    /// </summary>
    private void SetNormalState()
    {
    }

    /// <summary>
    /// Set queue to Error state. In this state, all events will
    /// be written to file and not placed at ther queue.
    /// </summary>
    private void SetErrorState()
    {
    }

    /// <summary>
    /// If directory reaches a specific file to many files, the oldest one
    /// will be deleted.
    /// </summary>
    private void DeleteOldFiles()
    {
    }

    private void CheckForUnsendtEvents()
    {
    }

    /// <summary>
    /// Method to write a JSON string representing a ServiceApp event
    /// to a file. This is necessary if the event message sender is
    /// not able to reach the message queue.
    /// </summary>
    /// <param name="eventJSON">ServiceApp event in JSON format</param>
    private string WriteEventToFile(string eventJSON)
    {
	    return null;
    }

    private string ReadEventFromFile(string fileName)
    {
	    return null;
    }

    private void DeleteEventFile(string fileName)
    {
    }

    private void WriteAppEventsToFile()
    {
    }

    private ServiceAppEvent Deserialize(string jsonEvent)
    {
	    return null;
    }

    private void SendEvents(TopicClient topicClient)
    {
    }

    private void TrySendFileEvents(TopicClient topicClient)
    {
    }

    private BrokeredMessage CreateBrokeredMessageWithProperties(string json)
    {
	    return null;
    }

    private void SendEventThread()
    {
    }

    public void SendEvent(ServiceAppEvent sae)
    {
    }

    #region IDisposable Support
    private bool disposedValue = false;

    protected virtual void Dispose(bool disposing)
    {
    }

    public void Dispose()
    {
    }
    #endregion
  }
}
