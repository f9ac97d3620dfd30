// Stand-in for the Helpshift support SDK: records the install, the logged-in user and FAQ views; calls made
// before install are ignored.
using UnityEngine;

namespace Helpshift
{
    public class HelpshiftUser
    {
        public readonly string identifier, email;
        HelpshiftUser(string identifier, string email) { this.identifier = identifier; this.email = email; }

        public class Builder
        {
            readonly string identifier, email;
            public Builder(string identifier, string email) { this.identifier = identifier; this.email = email; }
            public HelpshiftUser build() => new HelpshiftUser(identifier, email);
        }
    }

    public class HelpshiftSdk
    {
        static HelpshiftSdk instance;
        static HelpshiftSdk() => EngineDriver.OnReset += () => instance = null;
        public static HelpshiftSdk getInstance() => instance ??= new HelpshiftSdk();

        public bool Installed { get; private set; }
        public HelpshiftUser User { get; private set; }
        public int FaqsShown { get; private set; }

        public void install() => Installed = true;
        public void login(HelpshiftUser user) { if (Ready()) User = user; }
        public void logout() { if (Ready()) User = null; }
        public void showFAQs() { if (Ready()) FaqsShown++; }

        bool Ready()
        {
            if (!Installed) Debug.LogWarning("Helpshift: install() has not been called");
            return Installed;
        }
    }
}
