/*
 * A process-wide publish/subscribe hub. Callbacks are stored per MediatorMessageTypes value in a
 * MultiDictionary, and NotifySubscribers calls each one for that message synchronously, in
 * registration order, with the same args object. Registering a callback twice makes it run twice.
 * UnRegister finds a callback with ActionComparer instead of delegate equality and removes only
 * the first match; MultiDictionary.Remove drops the key once its list is empty.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Wellevia.Shared.Enums;

namespace Wellevia
{
	public sealed class Mediator
	{
		/// <summary>
		/// An explicit static constructor keeps the type from being marked beforefieldinit, so
		/// _Instance is created on the first use of Mediator.
		/// </summary>
		static Mediator()
		{
		}
		private Mediator()
		{
			_Locker = new object();
		}

		private static readonly Mediator _Instance = new Mediator();
		private volatile object _Locker;
		private readonly MultiDictionary<MediatorMessageTypes, Action<object>> _InternalList = new MultiDictionary<MediatorMessageTypes, Action<object>>();

		public static Mediator Instance { get { return _Instance; } }

		public void Register(Action<object> callback, MediatorMessageTypes message)
		{
			_InternalList.Add(message, callback);
		}

		public void UnRegister(Action<object> callback, MediatorMessageTypes message)
		{
			if (_InternalList.ContainsKey(message)) {
				Action<object> itemToDelete = null;
				// Stops at the first callback that ActionComparer accepts, so later duplicates
				// stay registered.
				for (int i = 0; i <= _InternalList[message].Count - 1; i++) {
					var item = _InternalList[message].ElementAt(i);
					if (ActionComparer(callback, item)) {
						itemToDelete = item;
						break;
					}
				}
				if (itemToDelete != null)
					_InternalList.Remove(message, itemToDelete);
			}
		}

		public void NotifySubscribers(MediatorMessageTypes message, object args)
		{
			if (_InternalList.ContainsKey(message)) {
				foreach (var item in _InternalList[message]) {
					item.Invoke(args);
				}
			}
		}

		/// <summary>
		/// Two actions match when their Target references are the same and their method bodies have
		/// byte-for-byte equal IL; static methods have a null Target, so two static callbacks
		/// always pass the first test.
		/// </summary>
		private bool ActionComparer<K>(Action<K> firstAction, Action<K> secondAction)
		{
			//compare the objects
			if (firstAction.Target != secondAction.Target)
				return false;

			//compare the IL
			var firstActionMethodBodyIL = firstAction.Method.GetMethodBody().GetILAsByteArray();
			var secondActionMethodBodyIL = secondAction.Method.GetMethodBody().GetILAsByteArray();

			if (firstActionMethodBodyIL.Length != secondActionMethodBodyIL.Length)
				return false;

			for (int i = 0; i < firstActionMethodBodyIL.Length; i++) {
				if (firstActionMethodBodyIL[i] != secondActionMethodBodyIL[i]) {
					return false;
				}
			}

			return true;
		}
	}
}
