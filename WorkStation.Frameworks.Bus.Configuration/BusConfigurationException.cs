/*
 * Defines an exception for bus configuration errors, with the usual constructors taking no
 * message, a message, or a message plus cause.
 */
using System;

namespace WorkStation.Frameworks.Bus.Configuration
{
	public class BusConfigurationException : Exception
	{
		public BusConfigurationException()
		{
		}


		public BusConfigurationException(string msg):base(msg)
		{
		}

		/// <summary>
		/// Keeps the triggering exception as InnerException so its stack trace stays available.
		/// </summary>
		public BusConfigurationException(string msg, Exception inner):base(msg, inner)
		{
		}
	}
}
