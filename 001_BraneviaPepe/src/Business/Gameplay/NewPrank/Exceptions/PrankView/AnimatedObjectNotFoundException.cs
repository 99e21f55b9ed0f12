/*
 * Prank view exception for a scene object that has no animation component. The two-argument
 * constructor formats the message as "[from] Could not find IAnimationComponent in scene object
 * name". The single-string constructor passes its text through unchanged.
 */
using System.Text;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Exceptions.PrankView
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
            var sb = new StringBuilder();
            sb.Append("[");
            sb.Append(from);
            sb.Append("] Could not find IAnimationComponent in scene object ");
            sb.Append(objectName);
            return sb.ToString();
        }
    }
}
