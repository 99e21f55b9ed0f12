/*
 * Routes log calls to Unity's Debug log, warning and error methods and adds a bracketed category
 * prefix to every category except Uncategorized. Message, Warning and Error each pass the matching
 * Unity method as a delegate to CheckCategoryAndLog, which chooses plain or prefixed output. The
 * Format variants build the text with string.Format first, then take the same path. Exception goes
 * straight to Debug.LogException and has no category.
 */
using Object = UnityEngine.Object;

namespace Branevia.Util
{
	public static class DebugLog
	{
		public static void Message(object message, ELogCategory category = ELogCategory.Uncategorized, Object context = null)
		{
			CheckCategoryAndLog(UnityEngine.Debug.Log, message, category, context);
		}

		public static void Warning(object message, ELogCategory category = ELogCategory.Uncategorized, Object context = null)
		{
			CheckCategoryAndLog(UnityEngine.Debug.LogWarning, message, category, context);
		}

		public static void Error(object message, ELogCategory category = ELogCategory.Uncategorized, Object context = null)
		{
			CheckCategoryAndLog(UnityEngine.Debug.LogError, message, category, context);
		}

		public static void Exception(System.Exception exception, Object context = null)
		{
			UnityEngine.Debug.LogException(exception, context);
		}

		/// <summary>
		/// The format string and args follow string.Format rules, so placeholders that don't match
		/// the args throw before anything is logged.
		/// </summary>
		public static void MessageFormat(ELogCategory category, string format, params object[] args)
		{
			Message(string.Format(format, args), category);
		}

		public static void MessageFormat(ELogCategory category, Object context, string format, params object[] args)
		{
			Message(string.Format(format, args), category, context);
		}

		public static void WarningFormat(ELogCategory category, string format, params object[] args)
		{
			Warning(string.Format(format, args), category);
		}

		public static void WarningFormat(ELogCategory category, Object context, string format, params object[] args)
		{
			Warning(string.Format(format, args), category, context);
		}

		public static void ErrorFormat(ELogCategory category, string format, params object[] args)
		{
			Error(string.Format(format, args), category);
		}

		public static void ErrorFormat(ELogCategory category, Object context, string format, params object[] args)
		{
			Error(string.Format(format, args), category, context);
		}

		/// <summary>
		/// Uncategorized logs the message as given, and each listed category gets the prefix. A
		/// category value that the switch does not name logs nothing, so a new enum member has to
		/// be added here before its messages appear.
		/// </summary>
		private static void CheckCategoryAndLog(System.Action<object, Object> logMethod, object message, ELogCategory category, Object context)
		{
			switch(category)
			{
				case ELogCategory.Uncategorized:
					logMethod(message, context);
					break;

				case ELogCategory.Account:
					ExecuteLog(logMethod, message, category, context);
					break;

				case ELogCategory.AssetBundle:
					ExecuteLog(logMethod, message, category, context);
					break;

				case ELogCategory.CityBuilder:
					ExecuteLog(logMethod, message, category, context);
					break;

				case ELogCategory.Gacha:
					ExecuteLog(logMethod, message, category, context);
					break;

				case ELogCategory.Inventory:
					ExecuteLog(logMethod, message, category, context);
					break;

				case ELogCategory.Mission:
					ExecuteLog(logMethod, message, category, context);
					break;

				case ELogCategory.Prank:
					ExecuteLog(logMethod, message, category, context);
					break;

				case ELogCategory.Tutorial:
					ExecuteLog(logMethod, message, category, context);
					break;

				case ELogCategory.WWW:
					ExecuteLog(logMethod, message, category, context);
					break;
			}
		}

		private static void ExecuteLog(System.Action<object, Object> logMethod, object message, ELogCategory category, Object context)
		{
			// For example, category Gacha with message "pulled" gives "[Gacha] pulled". The
			// message becomes a string here, so the console gets text rather than the original
			// object.
			message = $"[{category.ToString()}] {message}";
			logMethod(message, context);
		}
	}
}
