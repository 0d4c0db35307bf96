using System;
using System.Linq;
using System.Collections.Generic;
using MonoDevelop.MacInterop;
using System.Diagnostics;

namespace Wellevia
{
	/// <summary>
	/// A simulated "registry" (like windows) used for storing app settings, etc.
	/// </summary>
	public static class RegistryHelper
	{
		/// <summary>
		/// Determines whether this instance is iTunes installed.
		/// </summary>
		/// <returns><c>true</c> if this instance is iTunes installed; otherwise, <c>false</c>.</returns>
		public static bool IsiTunesInstalled()
		{
			// Any failure, including listing processes, reports false rather than throwing.
			try
			{
				List<Process> processes = Process.GetProcesses().ToList();
				foreach(Process process in processes)
				{
					// Reading ProcessName can throw for a process that exits mid-scan; that
					// process is skipped.
					try
					{
						// Matches the running helper process case-insensitively, so this is true
						// only while it runs.
						if(process.ProcessName.ToLower() == "ituneshelper")
							return true;
					}
					catch(Exception)
					{
					}
				}
				return false;
			}
			catch(Exception)
			{
				return false;                
			}
		}
	}
}
