/*
 * Platform abstraction covering verification, both as a call and as an IJob; demo limits on saving
 * and achievements; purchasing, whose path depends on PurchaseMode; the default language; focus
 * loss and recovery; and an accept-swap flag.
 */
using JobWorker;
using LocaleLib;

namespace Multiplatform
{
    public interface IPlatform
    {   
        void Verify();
        IJob VerificationJob { get; }

        bool IsDemo { get; }

        bool DemoCanSave { get; }

        bool DemoHasAchievements { get; }

        bool CanSave { get; }

        bool CanUnlockAchievements { get; }

        void Purchase();

        PurchaseMode PurchaseMode { get; }

        void PurchaseCall();

        string BuyWeb { get; }

        LanguageName DefaultLanguage { get; }

        bool IsGameFocused { get; }

        void ResetTime();

        void FocusLost();

        void FocusRecovered();
        
        bool IsAcceptSwapped { get; }
    }
}
