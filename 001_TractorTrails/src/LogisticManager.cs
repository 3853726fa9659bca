/*
 * Defines an event-logging interface whose int-keyed methods are all empty virtual hooks. Each
 * LogisticType overload casts its enum to int and forwards the call. A subclass therefore needs to
 * override only the int versions to receive every call.
 */
using System;
using GarnoLio;

namespace TractorTrails
{
	public class LogisticManager
	{
		public LogisticManager()
		{
		}
		
		public virtual void Dispose()
		{
		}
		
		public virtual void SetProduct(String pProductID)
		{
		}
		
		/// <summary>
		/// Empty in this class, so without an override every event is silently dropped.
		/// </summary>
		public virtual void SetEvent(int eventID, String pEventName)
		{}
		public virtual void SetEvent(LogisticType eventID, String pEventName)
		{
			SetEvent((int)eventID, pEventName);
		}
		
		public virtual void LogEvent(int eventID)
		{}
		public virtual void LogEvent(LogisticType eventID)
		{
			LogEvent((int)eventID);
		}
		public virtual void LogEventParam(int eventID, String pParamName, String pParamValue)
		{}
		public virtual void LogEventParam(LogisticType eventID, String pParamName, String pParamValue)
		{
			LogEventParam((int)eventID, pParamName, pParamValue);
		}
		public virtual void LogEventTimeStart(int eventID)
		{}
		public virtual void LogEventTimeStart(LogisticType eventID)
		{
			LogEventTimeStart((int)eventID);
		}
		public virtual void LogEventTimeEnd(int eventID)
		{}
		public virtual void LogEventTimeEnd(LogisticType eventID)
		{
			LogEventTimeEnd((int)eventID);
		}
	}
}
