/*
 * Gives actions a frame-polled lock that keeps two groups apart: actions whose Execute method
 * carries a RunOnServerAttribute of type EmptyClient, and all other actions. GetBarrierObject
 * classifies an action and registers a BarrierObject with this parent. Acquiring the object raises
 * its group's counter, and an object waits while the opposite group's counter is above zero, so
 * members of one group can hold the lock together while the other group waits. Clear detaches
 * every registered object and undoes its count.
 */
using Melvator.Attribute;
using Melvator.GameAction;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace Melvator.Action
{
    public class RunOnServerBarrier
    {
        /// <summary>
        /// Number of acquired objects in the run-on-server group; only the EmptyClient type counts
        /// as run-on-server here.
        /// </summary>
        private int RunOnServerCount;
        /// <summary>
        /// Number of acquired objects in the other group; whatever the name says, it counts every
        /// action not classed as run-on-server.
        /// </summary>
        private int ResultOKCount;
        /// <summary>
        /// Each BarrierObject adds itself here in its constructor and leaves on Dispose, so Clear
        /// can reach every live object.
        /// </summary>
        private List<BarrierObject> waitings = new List<BarrierObject>();

        public RunOnServerBarrier()
        {
        }

        public RunOnServerBarrier.BarrierObject GetBarrierObject(ActionBase action)
        {
            MethodInfo method = ((Func<Response.ResponseBase>)action.Execute).Method;
            RunOnServerAttribute runOnServerAttribute = (RunOnServerAttribute)System.Attribute.GetCustomAttribute(method, typeof(RunOnServerAttribute));
            // A missing attribute or any other RunOnServerType puts the action in the non-server
            // group.
            bool isRunOnServer = runOnServerAttribute != null && runOnServerAttribute.Type == RunOnServerType.EmptyClient;
            return new RunOnServerBarrier.BarrierObject(this, isRunOnServer);
        }

        public void Clear()
        {
            foreach (var item in waitings)
            {
                item.Clear();
            }

            waitings.Clear();
        }

        public class BarrierObject : IDisposable
        {
            private RunOnServerBarrier parent;
            private bool isRunOnServer;
            public bool Acquired { get; set; }
            public bool Cancelled { get; set; }

            public BarrierObject(RunOnServerBarrier parent, bool isRunOnServer)
            {
                Acquired = false;
                Cancelled = false;
                this.parent = parent;
                this.isRunOnServer = isRunOnServer;
                parent.waitings.Add(this);
            }

            private void Count(int incr)
            {
                // A detached object no longer touches the counters, so Clear on the parent
                // followed by Dispose does not decrement twice.
                if (parent == null)
                    return;

                if (isRunOnServer)
                {
                    parent.RunOnServerCount += incr;
                }
                else
                {
                    parent.ResultOKCount += incr;
                }
            }

            public void AcquireNow()
            {
                // Once the parent has been cleared, the lock can no longer be granted, and the
                // caller sees Cancelled instead of Acquired.
                if (parent == null)
                {
                    Cancelled = true;
                    return;
                }

                Count(1);
                Acquired = true;
            }

            public void Clear()
            {
                // Only an acquired object added its +1, so only an acquired object takes it back.
                if (Acquired)
                {
                    Count(-1);
                }
                parent = null;
            }

            public void Dispose()
            {
                if (parent != null)
                {
                    parent.waitings.Remove(this);
                }
                Clear();
            }            
            public bool ShouldWait()
            {
                // Example: with RunOnServerCount 0 and ResultOKCount 2, a run-on-server object
                // waits and a non-server object proceeds; a detached object never waits.
                return parent != null && (
                    (isRunOnServer && parent.ResultOKCount > 0) ||
                    (!isRunOnServer && parent.RunOnServerCount > 0));
            }
            /// <summary>
            /// Unity coroutine that checks once per frame and then acquires; if the parent is
            /// cleared while it waits, ShouldWait turns false and AcquireNow marks the object
            /// Cancelled.
            /// </summary>
            public IEnumerator WaitForAcquire()
            {
                while (ShouldWait())
                {
                    yield return null;
                }
                AcquireNow();
            }
        }
    }
}
