/*
 * Event arguments carrying a single untyped object, set by the constructor and replaceable through
 * the property.
 */
using System;

namespace Wellevia
{
	public partial class GenericEventArgs : EventArgs
	{
		#region Private Variables
		object _GenericObject;
		#endregion
		public GenericEventArgs (object genericObject)
		{
			GenericObject = genericObject;
		}
		#region Public Variables
		public object GenericObject
		{
			get
			{
				return _GenericObject;
			}
			set
			{
				_GenericObject = value;
			}
		}
		#endregion
	}
}
