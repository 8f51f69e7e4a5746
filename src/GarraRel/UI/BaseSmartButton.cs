/*
 * Base for buttons carrying an id of type T. Each one with a non-default id registers itself in a
 * registry shared by all buttons of the same T and unregisters by id on destroy. Clicks are routed
 * to an overridable OnClick.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GarraRel.UI
{
    public abstract class BaseSmartButton<T> : Button
    {
        static ButtonRegistry<T> mRegistry;
        public static ButtonRegistry<T> Registry
        {
            get
            {
                // Created on first use; one registry exists per closed type BaseSmartButton<T>.
                return mRegistry ?? (mRegistry = new ButtonRegistry<T>());
            }
        }

        public T ButtonId
        {
            get { return m_ButtonId; }
            set { m_ButtonId = value; }
        }

        [SerializeField]
        private T m_ButtonId;

        protected override void Awake()
        {
            base.Awake();
            onClick.AddListener(OnClick);
        }

        protected override void Start()
        {
            // A button left with the default id, such as 0 or null, is not registered.
            if( !object.Equals( m_ButtonId, default(T) ) )
            {
                Registry.Register(this);
            }
        }

        protected override void OnDestroy()
        {
            if(mRegistry != null)
            {
                mRegistry.Unregister(this);
            }
            onClick.RemoveListener(OnClick);
        }

        protected virtual void OnClick()
        {
        }
    }
}
