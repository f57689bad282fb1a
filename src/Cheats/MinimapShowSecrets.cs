/*
 * Cheat that controls secret display on the minimap through a bool stream. On the first switch-on,
 * a subject is registered as a source of MinimapSinks.ShowSecretsSink, and true or false is pushed
 * through it on each toggle. The registration is disposed when the component is destroyed.
 */
namespace Cheats
{

    using UnityEngine;

    using CheatSystem;

    using static Minimap;

    using System;

    using SimpleRx;
    using SimpleRx.Subjects;

    [AddComponentMenu("Heart&Slash/Cheats/Cheat: Show secrets")]
    public class MinimapShowSecrets : PersistentCheatBehaviour
    {

        public 
        override string 
        Group 
        {
            get
            {
                return "Navigation";
            }
        }

        public override string Title
        {
            get 
            {
                return "Display secrets in the map";
            }
        }

        private
        IDisposable disposer = null;
        private
        ISubject<bool> showSecretsSubject = new Subject<bool>();

        private
        void OnDestroy()
        {
            if ( disposer != null )
            {
                disposer.Dispose();
                disposer = null;
            }
        }

        protected
        override void SwitchOn()
        {

            // The subject is registered only once, so repeated switch-ons do not add it to the
            // sink again.
            if ( disposer == null ) 
            {
                disposer = MinimapSinks.ShowSecretsSink.AddSource( showSecretsSubject );
            }

            showSecretsSubject.OnNext( true );

        }

        protected 
        override void
        SwitchOff()
        {

            // The source stays registered, so false reaches the sink as a value instead of the
            // subject being removed.
            showSecretsSubject.OnNext( false );

        }

    }

}
