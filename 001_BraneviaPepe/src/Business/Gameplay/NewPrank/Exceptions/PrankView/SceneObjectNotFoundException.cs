/*
 * Exception for a scene object that cannot be found. It derives from the gameplay exception
 * directly, not from PrankViewException, so a catch on that type does not see it. The two-argument
 * form formats "[from] Could not find scene object name".
 */
using Branevia.Pepe.Battle.Exceptions;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Exceptions.PrankView
{
    public class SceneObjectNotFoundException : PrankGameplayException
    {
        public SceneObjectNotFoundException(string from, string sceneObject) : base(GetMessage(from, sceneObject))
        {
        }

        public SceneObjectNotFoundException(string msg) : base(msg)
        {
        }

        private static string GetMessage(string from, string objectName)
        {
            var sb = new System.Text.StringBuilder();
            sb.Append("[");
            sb.Append(from);
            sb.Append("] Could not find scene object ");
            sb.Append(objectName);
            return sb.ToString();
        }
    }
}
