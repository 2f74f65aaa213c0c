/*
 * Runs coroutines one at a time on a GameObject that persists across scenes. Serialize enqueues a
 * task and then waits on its Done flag, while a single ConsumeQueue coroutine dequeues tasks in
 * FIFO order, runs each to completion and marks it done. The coroutine field also acts as the
 * "consumer running" flag. It is cleared when the queue drains, so the next Serialize starts a
 * fresh consumer. Count tracks tasks not yet finished, and Dispose stops the consumer and clears
 * the queue.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Melvator.Action
{
    public class TaskSerializerBehaviour : MonoBehaviour, IDisposable
    {
        // www 
        private Queue<SerializedTask> queue = new Queue<SerializedTask>();

        private SerializedTask currentTask;
        private Coroutine coroutine;

        public static TaskSerializerBehaviour Create()
        {
            GameObject go = new GameObject("TaskSerializerBehaviour");
            // Unity keeps this object alive when scenes load, so a scene change does not cut off
            // queued work.
            GameObject.DontDestroyOnLoad(go);

            TaskSerializerBehaviour component = go.AddComponent<TaskSerializerBehaviour>();
            return component;
        }

        private IEnumerator ConsumeQueue()
        {
            // The count is checked again after each task, so tasks enqueued while one runs are
            // picked up by this same consumer.
            while (queue.Count != 0)
            {
                currentTask = queue.Dequeue();
                // Yielding the Coroutine returned by StartCoroutine suspends this loop until the
                // task's enumerator finishes, which is what keeps tasks from overlapping.
                yield return StartCoroutine(currentTask.Coroutine);
                Count -= 1;
                currentTask.Done = true;
            }
            currentTask = null;
            coroutine = null;
        }

        private void StartConsume()
        {
            if (coroutine == null)
            {
                coroutine = StartCoroutine(ConsumeQueue());
            }
        }

        /// <summary>
        /// Serialize is an iterator, so nothing is enqueued until the caller starts iterating it,
        /// for example through StartCoroutine or a yield.
        /// </summary>
        public IEnumerator Serialize(IEnumerator coroutine, string debugTag = null)
        {
            SerializedTask task = new SerializedTask(coroutine, debugTag);
            queue.Enqueue(task);
            Count += 1;
            this.StartConsume();
            while (!task.Done)
            {
                yield return null;
            }
        }

        // www 작업 중 큐에서 대기하고 있는 작업 개수
        public int Count { get; set; }

        private class SerializedTask
        {
            public SerializedTask(IEnumerator coroutine, string debugTag)
            {
                Coroutine = coroutine;
                DebugTag = debugTag;
                Done = false;
            }

            public IEnumerator Coroutine { get; private set; }

            public string DebugTag { get; private set; }

            public bool Done { get; set; }

            public override string ToString()
            {
                return DebugTag ?? base.ToString();
            }
        }

        /// <summary>
        /// Example: a running task tagged "load" with queued tags "a" and null gives "[load|a,
        /// null]".
        /// </summary>
        public string ToDebugString()
        {
            string tag = "null";
            if (currentTask != null)
            {
                tag = currentTask.DebugTag;
            }

            return string.Format("[{0}|{1}]",
                tag,
                string.Join(", ", queue.Select(x => x.DebugTag ?? "null").ToArray()));
        }

        public void Dispose()
        {
            if (coroutine != null)
                StopCoroutine(coroutine);

            queue.Clear();
            GameObject.DestroyObject(gameObject);
        }
    }
}
