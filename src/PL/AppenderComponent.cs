using UnityEngine;
using log4net.Appender;

namespace PL {
    /// <summary>
    /// A log4net appender set up from the inspector. The PrologManager calls Init on every
    /// AppenderComponent on its object and its children, then adds each Appender to log4net.
    /// </summary>
    public abstract class AppenderComponent : MonoBehaviour {
        [SerializeField]
        protected Levels _Threshold = Levels.Debug;

        /// <summary>
        /// Least severe level the appender writes.
        /// </summary>
        public virtual Levels Threshold {
            get {
                return _Threshold;
            }
            set {
                _Threshold = value;
            }
        }

        /// <summary>
        /// The log4net appender, built by Init.
        /// </summary>
        public abstract IAppender Appender { get; }

        public abstract void Init();
    }
}
