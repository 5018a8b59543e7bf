using System.Collections;

namespace Cylerio.CommonLibrary.Parsers
{
    public abstract partial class Modificator
    {
        private Hashtable _parameters;

        /// <summary>
        /// Rewrites value in place, using the given parameters.
        /// </summary>
        public abstract void Apply(ref string value, params string[] parameters);
    }
}
