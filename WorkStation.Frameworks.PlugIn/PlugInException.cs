/*
 * Exception type whose three constructors each forward their arguments unchanged to
 * System.Exception.
 */
using System;

namespace WorkStation.Frameworks.PlugIn
{
	public class PlugInException : Exception
	{
		public PlugInException() : base() {}
		public PlugInException(string msg) : base(msg) {}
		public PlugInException(string msg, Exception inner) : base(msg, inner) {}
	}
}
