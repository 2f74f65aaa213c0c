namespace Melvator.Action
{
    /// <summary>
    /// What every ActionHelper&lt;T&gt; shares: the barrier that holds actions back while a
    /// RunOnServer action is on its way, and the serializer that sends them one at a time.
    /// Clear drops both, so nothing waiting is sent after a reconnect or a fatal error.
    /// </summary>
    public abstract class ActionHelper
    {
        protected static readonly RunOnServerBarrier barrier = new RunOnServerBarrier();

        private static TaskSerializerBehaviour serializerBehaviour;

        protected static TaskSerializerBehaviour serializer
        {
            get
            {
                if (serializerBehaviour == null)
                {
                    serializerBehaviour = TaskSerializerBehaviour.Create();
                }
                return serializerBehaviour;
            }
        }

        public static void Clear()
        {
            barrier.Clear();
            if (serializerBehaviour != null)
            {
                serializerBehaviour.Dispose();
                serializerBehaviour = null;
            }
        }
    }
}
