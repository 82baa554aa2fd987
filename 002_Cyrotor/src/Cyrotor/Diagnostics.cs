/*
 * Collects log and assertion messages, tags them with bit flags and hands them to subscribers from
 * the application update loop. Each public Log, LogWarning, LogError or Assert call packs a
 * LogType into bits 24 and 25 and any caller tag flags into the low 24 bits. LogInternal then
 * captures the caller's stack frame and queues a LogMessage. Update drains that queue and ORs in
 * flags from TagAttribute markers on the calling class and its base classes. It raises
 * AssertionFailed for assertions and MessageLogged for the rest unless Filter withholds them. Tag
 * names become bits through ToFlag, which registers up to 24 distinct tags in
 * TagsToFlagsCollection.
 */
namespace Cyrotor {
	using System;
	using System.Collections.Generic;
	using System.Reflection;
	using Cyrotor.Threading;
	using UnityEngine;
	using Application = Cyrotor.Unity.Framework.Application;
	public static partial class Diagnostics {
		/// <summary>
		/// Maps each registered tag name to its single-bit flag; bits are handed out in
		/// registration order, so the first tag gets 1, the second 2, the third 4.
		/// </summary>
		public static Dictionary<string, int> TagsToFlagsCollection;
		static string[] filters;
		/// <summary>
		/// OR of the flags of the current Filters tags, rebuilt whenever Filters is assigned and
		/// tested in Filter.
		/// </summary>
		static int filterFlags;
		/// <summary>
		/// Holds messages from LogInternal until Update dispatches them.
		/// </summary>
		static ConcurrentQueue<LogMessage> logMessagesQueue;
		static Diagnostics() {
			TagsToFlagsCollection = new Dictionary<string, int>();
			filters = new string[0];
			filterFlags = 0;
			logMessagesQueue = new ConcurrentQueue<LogMessage>();
			BreakOnAssert = true;
			BreakOnError = false;
			// Assigned after the fields above because the setter registers tags through ToFlag and
			// reads TagsToFlagsCollection; any empty entry from the split maps to flag 0.
			Filters = Diagnostics.Preferences.Filters.Split(String.ExtendedSeparators);
			// Queued messages are delivered only when this update event calls Update.
			Application.OnApplicationUpdate += Update;
		}
		public static event AssertionFailedEventHandler AssertionFailed;
		public static event MessageLoggedEventHandler MessageLogged;
		public static bool BreakOnAssert {
			get;
			set;
		}
		public static bool BreakOnError {
			get;
			set;
		}
		/// <summary>
		/// The setter rejects null, stores a copy so later edits to the caller's array have no
		/// effect, and recomputes filterFlags, registering any tag not seen before.
		/// </summary>
		public static string[] Filters {
			get {
				return filters;
			}
			set {
				if (value == null) {
					throw new ArgumentNullException();
				}
				filters = (string[])value.Clone();
				filterFlags = ToFlags(filters);
			}
		}
		/// <summary>
		/// Queues an assertion with an empty message only when condition is false, whereas the
		/// message-only overloads below always queue one.
		/// </summary>
		public static void Assert(bool condition) {
			if (!condition) {
				LogInternal((int)LogType.Assertion, string.Empty);
			}
		}
		public static void Assert(object message) {
			if (message == null) {
				throw new ArgumentNullException("message", "The 'message' argument cannot be null.");
			}
			LogInternal((int)LogType.Assertion, message.ToString());
		}
		/// <summary>
		/// Format overloads reject a null or empty format before calling string.Format, so a
		/// message is never built from an empty pattern.
		/// </summary>
		public static void Assert(string format, params object[] args) {
			if (format == null) {
				throw new ArgumentNullException("format", "The 'format' argument cannot be null.");
			}
			if (format == string.Empty) {
				throw new ArgumentException("The 'format' argument cannot be null.", "format");
			}
			LogInternal((int)LogType.Assertion, string.Format(format, args));
		}
		public static void Assert(bool condition, object message) {
			if (message == null) {
				throw new ArgumentNullException("message", "The 'message' argument cannot be null.");
			}
			if (!condition) {
				LogInternal((int)LogType.Assertion, message.ToString());
			}
		}
		public static void Assert(bool condition, string format, params object[] args) {
			if (format == null) {
				throw new ArgumentNullException("format", "The 'format' argument cannot be null.");
			}
			if (format == string.Empty) {
				throw new ArgumentException("The 'format' argument cannot be null.", "format");
			}
			if (!condition) {
				LogInternal((int)LogType.Assertion, string.Format(format, args));
			}
		}
		/// <summary>
		/// Masking with 0xffffff keeps only the 24 tag bits, so caller flags cannot alter the
		/// LogType bits; for example, flags 0x5 become 0x5 | 0x3000000 = 0x3000005.
		/// </summary>
		public static void Assert(int flags, bool condition) {
			if (!condition) {
				LogInternal(flags & 0xffffff | (int)LogType.Assertion, string.Empty);
			}
		}
		public static void Assert(int flags, object message) {
			if (message == null) {
				throw new ArgumentNullException("message", "The 'message' argument cannot be null.");
			}
			LogInternal(flags & 0xffffff | (int)LogType.Assertion, message.ToString());
		}
		public static void Assert(int flags, string format, params object[] args) {
			if (format == null) {
				throw new ArgumentNullException("format", "The 'format' argument cannot be null.");
			}
			if (format == string.Empty) {
				throw new ArgumentException("The 'format' argument cannot be null.", "format");
			}
			LogInternal(flags & 0xffffff | (int)LogType.Assertion, string.Format(format, args));
		}
		public static void Assert(int flags, bool condition, object message) {
			if (message == null) {
				throw new ArgumentNullException("message", "The 'message' argument cannot be null.");
			}
			if (!condition) {
				LogInternal(flags & 0xffffff | (int)LogType.Assertion, message.ToString());
			}
		}
		public static void Assert(int flags, bool condition, string format, params object[] args) {
			if (format == null) {
				throw new ArgumentNullException("format", "The 'format' argument cannot be null.");
			}
			if (format == string.Empty) {
				throw new ArgumentException("The 'format' argument cannot be null.", "format");
			}
			if (!condition) {
				LogInternal(flags & 0xffffff | (int)LogType.Assertion, string.Format(format, args));
			}
		}
		/// <summary>
		/// LogType.Message is 0, so an untagged Log call queues flags 0.
		/// </summary>
		public static void Log(object message) {
			if (message == null) {
				throw new ArgumentNullException("message", "The 'message' argument cannot be null.");
			}
			LogInternal((int)LogType.Message, message.ToString());
		}
		public static void Log(string format, params object[] args) {
			if (format == null) {
				throw new ArgumentNullException("format", "The 'format' argument cannot be null.");
			}
			if (format == string.Empty) {
				throw new ArgumentException("The 'format' argument cannot be null.", "format");
			}
			LogInternal((int)LogType.Message, string.Format(format, args));
		}
		public static void Log(int flags, object message) {
			if (message == null) {
				throw new ArgumentNullException("message", "The 'message' argument cannot be null.");
			}
			LogInternal(flags & 0xffffff | (int)LogType.Message, message.ToString());
		}
		public static void Log(int flags, string format, params object[] args) {
			if (format == null) {
				throw new ArgumentNullException("format", "The 'format' argument cannot be null.");
			}
			if (format == string.Empty) {
				throw new ArgumentException("The 'format' argument cannot be null.", "format");
			}
			LogInternal(flags & 0xffffff | (int)LogType.Message, string.Format(format, args));
		}
		/// <summary>
		/// With no tag flags, the queued value equals LogType.Error exactly, which is the case
		/// LogInternal also echoes to the Unity console.
		/// </summary>
		public static void LogError(object message) {
			if (message == null) {
				throw new ArgumentNullException("message", "The 'message' argument cannot be null.");
			}
			LogInternal((int)LogType.Error, message.ToString());
		}
		public static void LogError(string format, params object[] args) {
			if (format == null) {
				throw new ArgumentNullException("format", "The 'format' argument cannot be null.");
			}
			if (format == string.Empty) {
				throw new ArgumentException("The 'format' argument cannot be null.", "format");
			}
			LogInternal((int)LogType.Error, string.Format(format, args));
		}
		public static void LogError(int flags, object message) {
			if (message == null) {
				throw new ArgumentNullException("message", "The 'message' argument cannot be null.");
			}
			LogInternal(flags & 0xffffff | (int)LogType.Error, message.ToString());
		}
		public static void LogError(int flags, string format, params object[] args) {
			if (format == null) {
				throw new ArgumentNullException("format", "The 'format' argument cannot be null.");
			}
			if (format == string.Empty) {
				throw new ArgumentException("The 'format' argument cannot be null.", "format");
			}
			LogInternal(flags & 0xffffff | (int)LogType.Error, string.Format(format, args));
		}
		public static void LogWarning(object message) {
			if (message == null) {
				throw new ArgumentNullException("message", "The 'message' argument cannot be null.");
			}
			LogInternal((int)LogType.Warning, message.ToString());
		}
		public static void LogWarning(string format, params object[] args) {
			if (format == null) {
				throw new ArgumentNullException("format", "The 'format' argument cannot be null.");
			}
			if (format == string.Empty) {
				throw new ArgumentException("The 'format' argument cannot be null.", "format");
			}
			LogInternal((int)LogType.Warning, string.Format(format, args));
		}
		public static void LogWarning(int flags, object message) {
			if (message == null) {
				throw new ArgumentNullException("message", "The 'message' argument cannot be null.");
			}
			LogInternal(flags & 0xffffff | (int)LogType.Warning, message.ToString());
		}
		public static void LogWarning(int flags, string format, params object[] args) {
			if (format == null) {
				throw new ArgumentNullException("format", "The 'format' argument cannot be null.");
			}
			if (format == string.Empty) {
				throw new ArgumentException("The 'format' argument cannot be null.", "format");
			}
			LogInternal(flags & 0xffffff | (int)LogType.Warning, string.Format(format, args));
		}
		/// <summary>
		/// Returns 0 for a null or empty tag and the stored bit for a known tag. A new tag is
		/// registered at the next free bit while fewer than 24 exist; past that, it logs a Unity
		/// error and yields 0, since TryGetValue has already set flag to 0.
		/// </summary>
		public static int ToFlag(string tag) {
			int flag = 0;
			if (!string.IsNullOrEmpty(tag) && !TagsToFlagsCollection.TryGetValue(tag, out flag)) {
				if (TagsToFlagsCollection.Count < 24) {
					flag = 1 << TagsToFlagsCollection.Count;
					TagsToFlagsCollection.Add(tag, flag);
				}
				else {
					Debug.LogError("The diagnostics are unable to register the new flag <" + tag + "> because the internal limit of 24 flags has been reached.");
				}
			}
			return flag;
		}
		/// <summary>
		/// ORs the flags of all tags, registering new ones as a side effect; a null array gives 0.
		/// </summary>
		public static int ToFlags(params string[] tags) {
			int flags = 0;
			if (tags != null) {
				for (int i = 0; i < tags.Length; i++) {
					flags |= ToFlag(tags[i]);
				}
			}
			return flags;
		}
		/// <summary>
		/// Returns true, meaning the message is withheld, when its flags share a tag bit with
		/// filterFlags; if any of the top four bits is set it returns false first. Example: with
		/// Filters {"AI"} mapped to 1, flags 0x1000001 are withheld and 0x1000002 pass.
		/// </summary>
		static bool Filter(int flags) {
			if ((flags & 0xF0000000L) != 0L) {
				return false;
			}
			return !((flags & filterFlags) == 0);
		}
		/// <summary>
		/// Only errors and warnings whose flags equal the bare LogType value, with no tag bits, are
		/// also written to the Unity console here; every message is then queued with its caller
		/// details.
		/// </summary>
		static void LogInternal(int flags, string message) {
			if (flags == (int)LogType.Error) {
				Debug.LogError(message);
			}
			else if (flags == (int)LogType.Warning) {
				Debug.LogWarning(message);
			}
			LogMessage logMessage = new LogMessage();
			logMessage.Message = message;
			// Skipping two frames drops LogInternal and the public overload, so frame 0 is the
			// code that called Log, LogWarning, LogError or Assert; true requests file and line
			// information.
			logMessage.StackTrace = new System.Diagnostics.StackTrace(2, true);
			logMessage.StackFrame = logMessage.StackTrace.GetFrame(0);
			logMessage.ThreadName = System.Threading.Thread.CurrentThread.Name;
			logMessage.FileName = logMessage.StackFrame.GetFileName();
			logMessage.FileLineNumber = logMessage.StackFrame.GetFileLineNumber();
			logMessage.MethodName = logMessage.StackFrame.GetMethod().Name;
			logMessage.Flags = flags;
			logMessagesQueue.Enqueue(logMessage);
		}
		/// <summary>
		/// Walks from the outermost type enclosing the calling method's class through each base
		/// class, again lifted to its outermost enclosing type, ORing in the flag of every
		/// TagAttribute found; since flags are ORed, a tag seen twice changes nothing. A null frame
		/// throws.
		/// </summary>
		static void RetrieveAttributesAndFlagsFromStack(ref int flags, System.Diagnostics.StackFrame stackFrame) {
			if (stackFrame == null) {
				throw new InvalidOperationException("Invalid null stack frame.");
			}
			for (Type type = RetrieveAttributesDeclaringType(stackFrame.GetMethod().DeclaringType); type != null; type = RetrieveAttributesDeclaringType(type.BaseType)) {
				TagAttribute[] tagAttributes = Attribute.GetCustomAttributes(type, typeof(TagAttribute)) as TagAttribute[];
				for (int i = 0; i < tagAttributes.Length; i++) {
					flags |= ToFlag(tagAttributes[i].Name);
				}
			}
		}
		/// <summary>
		/// Climbs nested types to the top-level type, so a tag on an outer class also applies to
		/// code in its nested classes; null stays null and ends the loop above.
		/// </summary>
		static Type RetrieveAttributesDeclaringType(Type type) {
			if (type != null) {
				while (type.DeclaringType != null) {
					type = type.DeclaringType;
				}
			}
			return type;
		}
		/// <summary>
		/// Drains the queue, merges class tag flags, then routes each message: both type bits set
		/// means an assertion, which goes to AssertionFailed without filtering; anything else
		/// reaches MessageLogged only when Filter returns false.
		/// </summary>
		static void Update() {
			while (logMessagesQueue.Count > 0) {
				LogMessage logMessage = logMessagesQueue.Dequeue();
				int flags = logMessage.Flags;
				RetrieveAttributesAndFlagsFromStack(ref flags, logMessage.StackFrame);
				logMessage.Flags = flags;
				if ((logMessage.Flags & (int)LogType.Assertion) == (int)LogType.Assertion) {
					if (AssertionFailed != null) {
						AssertionFailed(logMessage);
					}
				}
				else if (!Filter(logMessage.Flags)) {
					if (MessageLogged != null) {
						MessageLogged(logMessage);
					}
				}
			}
		}
		public delegate void AssertionFailedEventHandler(LogMessage message);
		public enum LogFormat {
			Html,
			Text
		}
		/// <summary>
		/// Type bits sit just above the 24 tag bits; Assertion sets both, which is how Update tells
		/// it apart from Warning and Error.
		/// </summary>
		public enum LogType {
			Message = 0,
			Warning = 1 << 24,
			Error = 1 << 25,
			Assertion = 1 << 24 | 1 << 25
		}
		public delegate void MessageLoggedEventHandler(LogMessage message);
		/// <summary>
		/// May be applied several times per class; Update reads these from the calling class and
		/// its bases and turns each Name into a tag flag.
		/// </summary>
		[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
		public class TagAttribute : Attribute {
			public TagAttribute(string key) {
				this.Name = key;
			}
			public string Name {
				get;
				private set;
			}
		}
		public class Exception : System.Exception {
			public Exception() {
			}
		}
		/// <summary>
		/// Snapshot of one call, filled by LogInternal; Flags is rewritten in Update after class
		/// tags are merged.
		/// </summary>
		public class LogMessage {
			public int FileLineNumber;
			public string FileName;
			public int Flags;
			public string Message;
			public string MethodName;
			public string ThreadName;
			public System.Diagnostics.StackFrame StackFrame;
			public System.Diagnostics.StackTrace StackTrace;
		}
		/// <summary>
		/// Filters starts empty and has no setter, so it seeds Diagnostics.Filters with no filter
		/// tags.
		/// </summary>
		public abstract class Preferences {
			static string filters;
			protected Preferences() {
			}
			static Preferences() {
				filters = string.Empty;
			}
			public static string Filters {
				get {
					return filters;
				}
			}
		}
		/// <summary>
		/// Static progress state for one running task; every change raises ProgressChange with a
		/// null sender and fresh EventArgs, so listeners re-read the static properties.
		/// </summary>
		public class Progress {
			public Progress() {
			}
			public static event EventHandler ProgressChange;
			public static string Caption {
				get;
				private set;
			}
			public static float Current {
				get;
				private set;
			}
			public static bool IsProgressing {
				get;
				private set;
			}
			public static string Message {
				get;
				private set;
			}
			public static void Clear() {
				IsProgressing = false;
				Caption = string.Empty;
				Message = string.Empty;
				Current = 0f;
				OnProgressChange();
			}
			/// <summary>
			/// Caps progress at 1 but leaves values below 0 unchanged, and marks IsProgressing true
			/// until Clear.
			/// </summary>
			public static void SetProgress(float progress) {
				progress = Mathf.Min(1f, progress);
				Current = progress;
				IsProgressing = true;
				OnProgressChange();
			}
			/// <summary>
			/// Message and Caption are set before delegating, so the single ProgressChange raised
			/// by the base overload already sees them.
			/// </summary>
			public static void SetProgress(float progress, string message) {
				Message = message;
				SetProgress(progress);
			}
			public static void SetProgress(float progress, string message, string caption) {
				Caption = caption;
				SetProgress(progress, message);
			}
			static void OnProgressChange() {
				if (ProgressChange != null) {
					ProgressChange(null, new EventArgs());
				}
			}
		}
	}
}
