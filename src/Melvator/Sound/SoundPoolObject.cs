using UnityEngine;

using Melvator.Util;

namespace Melvator.Sound
{
    /// <summary>
    /// サウンドプールオブジェクト.
    /// </summary>
    public class SoundPoolObject : ObjectPoolBase
    {
        /// <summary>
        /// オーディオソース.
        /// </summary>
        public AudioSource audiosource;
    }
}
