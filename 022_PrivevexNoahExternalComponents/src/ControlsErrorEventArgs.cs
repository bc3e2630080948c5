/*
 * Carries an ErrorType and an optional payload object for control error events. The one-argument
 * constructor leaves EventData null.
 */
using System;

namespace Privevex.Noah.ExternalComponents
{
	public class ControlsErrorEventArgs : EventArgs
	{
		public ErrorType ErrorEvent;
		public object EventData;

		public ControlsErrorEventArgs(ErrorType errorEvent)
		{
			ErrorEvent = errorEvent;
		}

		public ControlsErrorEventArgs(ErrorType errorEvent, object eventData)
		{
			ErrorEvent = errorEvent;
			EventData = eventData;
		}
	}
}
