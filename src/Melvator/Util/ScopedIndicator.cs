/*
 * Wraps the UI loading indicator in a disposable handle. Each instance joins a static list when
 * created. Show and Hide forward to UIManager only when the state changes and UIManager is loaded,
 * and Dispose hides and retires the handle. Clear disposes every registered handle, then replaces
 * the list.
 */
using Melvator.UI;
using System;
using System.Collections.Generic;

namespace Melvator.Util
{
    public class ScopedIndicator : IDisposable
    {
        public ScopedIndicator()
        {
            indicators.Add(this);
        }
        
        public ScopedIndicator Show()
        {
            if (!disposed && !showIndicator)
            {
                showIndicator = true;

                if (UIManager.IsLoaded)
                {
                    UIManager.Instance.ShowIndicator();
                }   
            }

            return this;
        }

        public ScopedIndicator Hide()
        {
            if (!disposed && showIndicator)
            {
                showIndicator = false;

                if (UIManager.IsLoaded)
                {
                    UIManager.Instance.HideIndicator();
                }   
            }

            return this;
        }

        public void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    // Clear passes false because it is iterating this list, and removing an entry
                    // during that loop would throw.
                    indicators.Remove(this);
                }

                // Hide must run before disposed is set, because Hide does nothing once the handle
                // is disposed.
                Hide();
                disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        public static void Clear()
        {
            foreach (var indicator in indicators)
            {
                indicator.Dispose(false);
            }
            indicators = new List<ScopedIndicator>();
        }

        private bool disposed;
        private bool showIndicator;
        static private List<ScopedIndicator> indicators = new List<ScopedIndicator>();
    }
}
