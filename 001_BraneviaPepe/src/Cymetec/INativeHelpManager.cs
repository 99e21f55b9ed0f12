/*
 * One-method contract for closing a native help dialogue.
 */
namespace Cymetec
{
    public interface INativeHelpManager
    {
        void CloseHelpshiftDialogue();
    }
}
