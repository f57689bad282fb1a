using System;
using System.Reflection;
using UnityEngine;

namespace QuavoVio {
	/// <summary>
	/// A function chosen in the inspector: a target object and the name of one of its public
	/// methods that takes nothing and returns T. Closed subclasses (e.g. a bool one) give Unity's
	/// serializer a concrete type.
	/// </summary>
	[Serializable]
	public class EventFunc<T> {
		[SerializeField]
		private UnityEngine.Object target;
		[SerializeField]
		private string methodName;

		/// <summary>
		/// Lets a set function be switched off without clearing it.
		/// </summary>
		public bool isEnabled = true;

		/// <summary>
		/// True when the target is alive and has a public instance method of that name with no
		/// parameters returning T.
		/// </summary>
		public bool isValid {
			get { return FindMethod() != null; }
		}

		/// <summary>
		/// A delegate bound to the target; throws when the function is not valid.
		/// </summary>
		public Func<T> GetFunc() {
			var method = FindMethod();
			if (method == null) {
				throw new InvalidOperationException("EventFunc has no valid target method '" + methodName + "'.");
			}

			return (Func<T>)Delegate.CreateDelegate(typeof(Func<T>), target, method);
		}

		private MethodInfo FindMethod() {
			if (target == null || String.IsNullOrEmpty(methodName)) {
				return null;
			}

			var method = target.GetType().GetMethod(methodName, BindingFlags.Public | BindingFlags.Instance, null, Type.EmptyTypes, null);
			if (method == null || method.ReturnType != typeof(T)) {
				return null;
			}

			return method;
		}
	}
}
