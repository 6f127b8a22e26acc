/*
 * A mutable pair of a PWS-side text and an API-side text.
 */
using System;

namespace Torderel.Pws.Lug.ConnectPlugIn.Business
{
    internal sealed class ConversionElement
    {
        public String PwsText { get; set; }        
        public String ApiText { get; set; }        
    }
}
