/*
 * Delegate signature for handlers notified that the font mapping changed.
 */
using System;

namespace Branevia.Pepe.Common.Localization
{
    public delegate void FontMappingChangedEventHandler(object sender, EventArgs e);
}
