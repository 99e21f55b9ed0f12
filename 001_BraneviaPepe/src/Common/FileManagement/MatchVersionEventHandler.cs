/*
 * Defines the callback shape for handlers that take a sender and MatchVersionEventArgs and return
 * nothing.
 */
namespace Branevia.Pepe.Common.FileManagement
{
	public delegate void MatchVersionEventHandler (object sender, MatchVersionEventArgs e);

}
