/*
 * Carries an options dictionary to event handlers; the reference is set once in the constructor
 * and cannot be replaced afterwards.
 */
using System.Collections.Generic;

namespace Talmevio.Seltetec.Facade.Interface.Client
{
    public class GetOptionsEventArgs : System.EventArgs
    {
        public Dictionary<string, object> Options {
            get; 
            private set;
        }

        public GetOptionsEventArgs(Dictionary<string, object> options)
        {
            Options = options;
        }
    }
}
