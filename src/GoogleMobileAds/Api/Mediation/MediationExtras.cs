/*
 * Base class for mediation extras: a string-to-string Extras dictionary, created empty by the
 * constructor, plus the Android and iOS builder class names that each subclass must supply.
 */
using System.Collections.Generic;

namespace GoogleMobileAds.Api.Mediation
{
    public abstract class MediationExtras
    {
        public MediationExtras()
        {
            // Each instance gets its own empty dictionary, so subclasses can add entries straight
            // away. Only subclasses can replace it, since the setter is protected.
            Extras = new Dictionary<string, string>();
        }

        /// <summary>
        /// Gets the mediation extras dictionary.
        /// </summary>
        /// <value>The extras.</value>
        public Dictionary<string, string> Extras { get; protected set; }

        /// <value>The name of the android mediation extra builder class.</value>
        public abstract string AndroidMediationExtraBuilderClassName { get; }

        /// <value>The name of the io mediation extra builder class.</value>
        public abstract string IOSMediationExtraBuilderClassName { get; }
    }
}
