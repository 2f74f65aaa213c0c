/*
 * Creates one instance of a reference type the first time Value is read. By default it uses
 * Activator.CreateInstance with non-public constructors allowed; otherwise it uses a supplied
 * factory. In thread-safe mode, creation runs under a lock with a second check inside, so
 * concurrent first readers share one result.
 */
using System;

namespace Melvator.Util
{
    /// <summary>
    /// 参照型専用の遅延評価クラス
    /// </summary>
    public class Lazy<T> where T : class
    {
        private Func<T> factory;
        private bool isThreadSafe;
        private T value;
        private object lockObj = new object();

        // 変更化でコンストラクタの₋スレッドセーフを消して、オーバーロード
        public Lazy(bool isThreadSafe = true) 
            : this(() => (T)Activator.CreateInstance(typeof(T), true), isThreadSafe)
        {

        }

        // デフォルトコンストラクタのスレッド有効よりも、ファクトリのスレッド有効の確率が高いので、デフォルト引数は
        // ここに持たせて変更
        public Lazy(Func<T> factory, bool isThreadSafe = true)
        {
            this.factory = factory;
            this.isThreadSafe = isThreadSafe;
        }

        /// <summary>
        /// レイジーインスタンスが実体化されているか
        /// </summary>
        public bool IsValueCreated
        {
            get;
            private set;
        }


        public T Value
        {
            get
            {
                return LazyFactory();
            }
        }

        private T LazyFactory()
        {
            if (!IsValueCreated)
            {
                if (isThreadSafe)
                {
                    //monitor クラスを使えば、条件変数を使わずに共有変数の待機が可能
                    lock (lockObj)
                    {
                        //二重ロック。
                        //1つめの判定は、lockを行うコストを削減する
                        //ロック後2つめの判定は、条件判定前に他スレッドに値を作り替えられているケースがあるため判定
                        if (!IsValueCreated)
                        {
                            // If factory throws, IsValueCreated stays false and factory is kept,
                            // so the next read tries again.
                            value = factory();
                            IsValueCreated = true;
                            // The factory is dropped after use, so anything it captured can be
                            // collected.
                            factory = null;
                        }
                    }
                }
                else
                {
                    // Without the lock, two threads can both run the factory, and the last
                    // assignment wins.
                    value = factory();
                    IsValueCreated = true;
                    factory = null;
                }
            }
            return value;
        }

        public override string ToString()
        {
            if (IsValueCreated)
            {
                // Only a value that already exists is formatted. Otherwise a fixed message is
                // returned, and creation is not triggered.
                return value.ToString();
            }

            return "Value is not created";
        }
    }
}
