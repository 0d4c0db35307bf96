using System;
using System.Reflection;

namespace Wellevia
{
	/// <summary>
	/// Copies property values between objects.
	/// </summary>
	public static class Reflector
	{
		/// <summary>
		/// Copies the value of every given property that can be read and written from source to target.
		/// </summary>
		public static void Clone (PropertyInfo[] properties, object source, object target)
		{
			if (properties == null || source == null || target == null)
				return;

			foreach (var property in properties) {
				// Indexed properties are skipped because they cannot be read with a null index
				// list.
				if (!property.CanRead || !property.CanWrite || property.GetIndexParameters ().Length > 0)
					continue;
				// Properties declared on a type the target is not are skipped. A failure on one
				// property is logged and the rest are still copied.
				if (property.GetSetMethod () == null || !property.DeclaringType.IsInstanceOfType (target))
					continue;
				try {
					property.SetValue (target, property.GetValue (source, null), null);
				} catch (Exception ex) {
					ErrorHandling.LogError (ex);
				}
			}
		}
	}
}
