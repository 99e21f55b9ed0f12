/*
 * Defines the callback shape for handlers that take a sender and UpdateStaticContentEventArgs and
 * return nothing.
 */
namespace Branevia.Pepe.Common.FileManagement
{
	public delegate void UpdateStaticContentEventHandler (object sender, UpdateStaticContentEventArgs e);

}
