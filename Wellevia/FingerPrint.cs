/*
 * Derives a machine identifier from the platform UUID by piping ioreg output through awk, and
 * caches it in a static field. Only a call with isMacOsx true fills the cache; a call with false
 * returns whatever is cached, possibly an empty string. Exceptions are logged and yield an empty
 * string.
 */
using System;
using MonoMac.Foundation;

namespace Wellevia {
	public class FingerPrint {

		private static string fingerPrint = string.Empty;

		public FingerPrint() {
		}

		public static string Value(bool isMacOsx = false) {
			try {
				if (string.IsNullOrEmpty(fingerPrint) && isMacOsx) {
					fingerPrint = GetMacOSxKey();
				}

				return fingerPrint;
			} catch (Exception ex) {
				ErrorHandling.LogError(ex);
				return string.Empty;
			}
		}

		private static string GetMacOSxKey() {
			var sensorList = new string[] { "-rd1", "-c", "IOPlatformExpertDevice" };
			var sensorTask = new NSTask();
			sensorTask.LaunchPath = "/usr/sbin/ioreg";
			sensorTask.Arguments = sensorList;

			var pipe = new NSPipe();
			sensorTask.StandardOutput = pipe;
			sensorTask.Launch();

			// awk splits each line containing IOPlatformUUID on double quotes and prints the
			// fourth piece, the quoted value. The trailing newline is stripped after reading.
			var magicList = new string[] { "/IOPlatformUUID/ { split($0, line, \"\\\"\"); printf(\"%s\\n\", line[4]); }" };
			var magicTask = new NSTask();
			magicTask.LaunchPath = "/usr/bin/awk";
			magicTask.Arguments = magicList;

			var output = new NSPipe();
			magicTask.StandardInput = pipe;
			magicTask.StandardOutput = output;
			var fileHandle = output.ReadHandle;

			magicTask.Launch();

			var data = fileHandle.ReadDataToEndOfFile();
			var outputg = NSString.FromData(data, NSStringEncoding.UTF8);
			string finalOutput = outputg.ToString().Replace("\n", string.Empty);

			return finalOutput;
		}
	}
}
