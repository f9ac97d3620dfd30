// Stand-in for the Helpshift support SDK: records the install and the logged-in user; opening the FAQs
// writes a log line (there is no support screen to show); calls made before install are ignored.
using UnityEngine;

namespace Helpshift
{
    // The code reads nothing back from a user.
    public class HelpshiftUser
    {
        public class Builder
        {
            public Builder(string identifier, string email) { }
            public HelpshiftUser build() => new HelpshiftUser();
        }
    }

    public class HelpshiftSdk
    {
        static HelpshiftSdk instance;
        static HelpshiftSdk() => EngineDriver.OnReset += () => instance = null;
        public static HelpshiftSdk getInstance() => instance ??= new HelpshiftSdk();

        public bool Installed { get; private set; }
        public HelpshiftUser User { get; private set; }

        public void install() => Installed = true;
        public void login(HelpshiftUser user) { if (Ready()) User = user; }
        public void logout() { if (Ready()) User = null; }
        public void showFAQs() { if (Ready()) Debug.Log("Helpshift: FAQs opened"); }

        bool Ready()
        {
            if (!Installed) Debug.LogWarning("Helpshift: install() has not been called");
            return Installed;
        }
    }
}
