/*
 * Writes Unity log messages to an appended output.log file on a background thread. AddLogItem
 * queues entries under a lock and signals the worker, which drains the whole queue, writes a
 * type-and-message line plus a stack trace line for each, and flushes. StartLogging must succeed
 * before AddLogItem or StopLogging are used, since it creates the events, writer and thread.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;


using System;
using System.Threading;

public class LogThread
{
	public class LogItem
	{
		public string condition = string.Empty;
		public string stackTrace = string.Empty;
		public LogType type = LogType.Log;

		public LogItem(string cond, string trace, LogType ltype)
		{
			condition = cond;
			stackTrace = trace;
			type = ltype;
		}
	}

	protected Thread logThread;
	protected FileStream stream;
	protected StreamWriter writer;

	AutoResetEvent stopThread;
	ManualResetEvent newItemExists;

	protected Queue<LogItem> logQueue = new Queue<LogItem>();

	public LogThread()
	{

	}

	public bool StartLogging()
	{
		string path = DataPathProvider.CreateDataPath(Settings.publisher) + "/output.log";
		try
		{
			if (!Directory.Exists(Path.GetDirectoryName(path)))
			{
				Directory.CreateDirectory(Path.GetDirectoryName(path));
			}

			stream = File.Open(path, FileMode.Append, FileAccess.Write);
			writer = new StreamWriter(stream);

			stopThread = new AutoResetEvent(false);
			newItemExists = new ManualResetEvent(false);

			logThread = new Thread(new ThreadStart(LogThreadProc));
			logThread.Start();
		}
		catch (System.Exception ex)
		{
			Debug.Log("Failed to start logging: " + ex.Message);
			return false;
		}
		return true;
	}

	/// <summary>
	/// Queued entries not yet written are discarded before the worker is told to stop; Join waits
	/// for it to exit before the writer and stream close.
	/// </summary>
	public void StopLogging()
	{
		lock(logQueue)
		{
			logQueue.Clear();
		}
		stopThread.Set();
		logThread.Join();
		logThread = null;
		if (writer != null)
		{
			writer.Close();
			writer = null;
		}
		if (stream !=null)
		{
			stream.Close();
			stream = null;
		}
	}

	public void AddLogItem(string condition, string stackTrace, LogType type)
	{
		lock(logQueue)
		{
			logQueue.Enqueue(new LogItem(condition, stackTrace, type));
			if(logQueue.Count>0)
			{
				newItemExists.Set();
			}
		}
	}

	public void LogThreadProc()
	{
		// WaitAny returns the lowest signaled index, so a stop request wins over pending items.
		EventWaitHandle[] events = new EventWaitHandle[2] {stopThread, newItemExists};
		while(true)
		{
			int index = WaitHandle.WaitAny(events);
			switch(index)
			{
				// stopThread is signaled, just bail out and return
				case 0:
					return;
				case 1:
				{
					lock(logQueue)
					{
						while(logQueue.Count>0)
						{
							LogItem item = logQueue.Dequeue();
							writer.WriteLine(item.type.ToString() + ": " + item.condition);
							writer.WriteLine(item.stackTrace);
						}
						writer.Flush();
						stream.Flush();
						
						// The reset happens inside the lock after draining, so an item queued
						// afterwards sets the event again and is not missed.
						newItemExists.Reset();
					}
					break;
				}
			}
		}

	}
}
