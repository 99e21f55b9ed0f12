/*
 * Plain data for one backend environment: a display name, a prefix, and two endpoint strings.
 */
namespace Branevia.Pepe.Common.Util.EnvironmentSelector.Data
{
    public class EnvironmentInfo
    {
        public string EnvironmentName;

        public string EnvironmentPrefix;

        public string EnvironmentApiEndpoint;

        public string EnvironmentCheatApiEndpoint;

        /// <summary>
        /// string.Format prints null fields as empty text, so an environment loaded without a cheat
        /// endpoint shows nothing there.
        /// </summary>
        public override string ToString()
        {
            return string.Format("EnvironmentInfo [EnvironmentName={0}, EnvironmentPrefix={1}, EnvironmentApiEndpoint={2}, EnvironmentCheatApiEndpoint={3}]",
                    new object[]
                    {
                        EnvironmentName,
                        EnvironmentPrefix,
                        EnvironmentApiEndpoint,
                        EnvironmentCheatApiEndpoint
                    });
        }
    }
}
