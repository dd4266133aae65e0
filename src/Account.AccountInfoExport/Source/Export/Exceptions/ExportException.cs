/*
 * Exception type for export failures, carrying a message and, optionally, the exception that
 * caused it.
 */
using System;
namespace Fenvevo.Account.Applications.AccountInfoExport.Exceptions
{
	public class ExportException : System.ApplicationException
	{
		public ExportException(string message) : base(message) 
		{
		}
		public ExportException(string message, Exception innerException) : base(message, innerException) 
		{
		}
	}
}
