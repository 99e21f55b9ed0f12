/*
 * Prank view exception whose two-argument form builds its message from a source and an object
 * name. For example, "Intro" and "Door" give "[Intro] Could not find IAnimationComponent in scene
 * object Door".
 */
using System.Text;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Exception.PrankView
{
	public class AnimatedObjectNotFoundException : PrankViewException
	{
		public AnimatedObjectNotFoundException(string from, string objectName) : base(GetMessage(from, objectName))
		{
		}

		public AnimatedObjectNotFoundException(string s) : base(s)
		{
		}

		private static string GetMessage(string from, string objectName)
		{
			StringBuilder msgBuilder = new StringBuilder();
			msgBuilder.Append("[");
			msgBuilder.Append(from);
			msgBuilder.Append("] Could not find IAnimationComponent in scene object ");
			msgBuilder.Append(objectName);

			return msgBuilder.ToString();
		}
	}
}
