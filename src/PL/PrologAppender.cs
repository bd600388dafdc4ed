using UnityEngine;
using log4net.Appender;
using log4net.Core;
using System.Collections.Generic;
using System;

namespace PL
{
	/// <summary>
	/// Appender that saves log entries in a local queue.
	/// Useful for specific loggers to assign their own queue.
	/// </summary>
	public class PrologAppender : AppenderSkeleton
    {
		/// <summary>
		/// Bounded buffer of recent events. The queue object is also the lock that guards the queue
		/// and the three counters.
		/// </summary>
		protected Queue<LoggingEvent> m_eventsQueue;
		/// <summary>
		/// Must stay at least 1, because Append dequeues while Count &gt;= maxEvents.
		/// </summary>
		public int maxEvents = 1000;

        protected FixFlags m_fixFlags = FixFlags.All;

		public PrologAppender() : base()
		{
            m_eventsQueue = new Queue<LoggingEvent>();
		}

		public event Action<LoggingEvent> NewEvent;

		public int NumErrors{
			get;
			private set;
		}
		public int NumWarnings{
			get;
			private set;
		}
		public int NumInfo{
			get;
			private set;
		}

		/// <summary>
		/// Get a copy of the queue
		/// </summary>
		public LoggingEvent[] GetEvents()
		{
			lock(m_eventsQueue) {
                return m_eventsQueue.ToArray();
            }
		}

		/// <summary>
		/// Get the underlying queue
		/// </summary>
		public Queue<LoggingEvent> GetEventsQueue()
		{
			// This is the live queue, not a copy. Callers that read it while other threads log
			// must lock on it as well.
			return m_eventsQueue;
        }

        /// <summary>
		/// The FixFlags specify which parts of the LoggingEvent data 
		/// should be fixed. Fixing a value copies the value out of the 
		/// event and stores it in a type that is not bound to a specific
		/// AppDomain (for example it makes a string representation of an exception).
		/// </summary>
		/// <remarks>
		/// The LoggingEvent may contain data for AppDomain bound objects. 
		/// For example, the <see cref="LoggingEvent.MessageObject"/>
		/// could contain a reference to an object within your
		/// application domain. This would not be accessible by a client
		/// in a different AppDomain through remoting. This situation is
		/// also the same for all of the UnityEngine.Objects in the LocationInfo 
		/// Properties collection and the ExceptionObject 
		/// property.
		/// </remarks>
		public FixFlags Fix
		{
			get { return m_fixFlags; }
			set { m_fixFlags = value; }
		}

        protected override void Append ( LoggingEvent loggingEvent ) 
        {
			// Fixing before storing captures values such as thread and message now, not when the
			// event is read later.
			loggingEvent.Fix = Fix;

			lock(m_eventsQueue) {
                // A while loop, not an if, so lowering maxEvents shrinks the queue on the next
                // append. Each evicted event is uncounted, so the counters always match the queue.
                // Levels that none of the three checks accept are stored but never counted.
                while(m_eventsQueue.Count >= maxEvents) {
                    LoggingEvent lr = m_eventsQueue.Dequeue();

                    if(PrologUtil.IsInfo(lr.Level)){
                        NumInfo--;
                    }
                    else if(PrologUtil.IsWarning(lr.Level)){
                        NumWarnings--;
                    }
                    else if(PrologUtil.IsError(lr.Level)){
                        NumErrors--;
                    }
                }
                m_eventsQueue.Enqueue(loggingEvent);

                if(PrologUtil.IsInfo(loggingEvent.Level)){
                    NumInfo++;
                }
                else if(PrologUtil.IsWarning(loggingEvent.Level)){
                    NumWarnings++;
                }
                else if(PrologUtil.IsError(loggingEvent.Level)){
                    NumErrors++;
                }
            }

            // Raised after the lock is released, so a slow handler does not block other threads
            // that are appending. Handlers run on the thread that logged.
            var newEvent = NewEvent;
            if(newEvent != null){
                newEvent(loggingEvent);
            }
	    }

		/// <summary>
		/// Clears all the events from the queue.
		/// </summary>
		public virtual void Clear()
		{
			// Counters are reset under the same lock as the queue, so readers never see counts
			// without matching events.
			lock(m_eventsQueue) {
                m_eventsQueue.Clear();
                NumInfo = 0;
                NumErrors = 0;
                NumWarnings = 0;
            }
		}

    }
}
