// Stand-in for Unity's UnityEngine.Assertions (failures are logged as errors, as in a Unity player) (engine not available here).
using System.Collections.Generic;

namespace UnityEngine.Assertions
{
    public class AssertionException : System.Exception
    {
        public AssertionException(string message, string userMessage) : base(message + (userMessage == null ? "" : "\n" + userMessage)) { }
    }

    /// <summary>
    /// These checks run in every build here, while Unity marks its Assert methods conditional on
    /// UNITY_ASSERTIONS, so those calls are dropped from builds that don't define it.
    /// </summary>
    public static class Assert
    {
        public static bool raiseExceptions = false;

        private static void Fail(string what, string message)
        {
            if (raiseExceptions) throw new AssertionException("Assertion failure. " + what, message);
            Debug.LogError("Assertion failure. " + what + (message == null ? "" : "\n" + message));
        }

        public static void IsTrue(bool condition) { IsTrue(condition, null); }
        public static void IsTrue(bool condition, string message) { if (!condition) Fail("Value was False", message); }
        public static void IsFalse(bool condition) { IsFalse(condition, null); }
        public static void IsFalse(bool condition, string message) { if (condition) Fail("Value was True", message); }
        public static void IsNull(object value) { IsNull(value, null); }
        public static void IsNull(object value, string message) { if (!IsNullish(value)) Fail("Value was not Null", message); }
        public static void IsNotNull(object value) { IsNotNull(value, null); }
        public static void IsNotNull(object value, string message) { if (IsNullish(value)) Fail("Value was Null", message); }
        public static void AreEqual<T>(T expected, T actual) { AreEqual(expected, actual, null); }
        public static void AreEqual<T>(T expected, T actual, string message) { if (!EqualityComparer<T>.Default.Equals(expected, actual)) Fail("Values are not equal. Expected: " + expected + " == " + actual, message); }
        public static void AreNotEqual<T>(T expected, T actual) { AreNotEqual(expected, actual, null); }
        public static void AreNotEqual<T>(T expected, T actual, string message) { if (EqualityComparer<T>.Default.Equals(expected, actual)) Fail("Values are equal. Expected: " + expected + " != " + actual, message); }

        private static bool IsNullish(object value) { return value == null || (value is Object o && o == null); }
    }
}
