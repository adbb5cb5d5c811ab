/*
 * Abstract plugin base holding a constructor-supplied persister and a per-instance message list.
 */
using System.Collections.Generic;

namespace SYMETRO.Plugins
{
    public abstract class BasePlugin
    {
        protected IPersister persister;
        public BasePlugin(IPersister persister)
        {
            this.persister = persister;
            _messages = new List<string>();
        }

        private readonly IList<string> _messages;
        /// <summary>
        /// Exposes the live list itself, so callers can add or clear messages.
        /// </summary>
        public IList<string> Messages
        {
            get
            {
                return _messages;
            }
        }

    }
}
