/*
 * Gameplay exception, not a view exception, whose two-argument form builds "[from] Could not find
 * scene object name". For example, "Setup" and "Stage" give "[Setup] Could not find scene object
 * Stage".
 */
using System.Text;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Exception.PrankView
{
	public class SceneObjectNotFoundException : PrankGameplayException
	{
		public SceneObjectNotFoundException(string from, string sceneObject) : base(GetMessage(from, sceneObject))
		{
		}

		public SceneObjectNotFoundException(string msg) : base(msg)
		{}

		private static string GetMessage(string from, string objectName)
		{
			StringBuilder msgBuilder = new StringBuilder();
			msgBuilder.Append("[");
			msgBuilder.Append(from);
			msgBuilder.Append("] Could not find scene object ");
			msgBuilder.Append(objectName);

			return msgBuilder.ToString();
		}
	}
}
