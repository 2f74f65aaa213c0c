/*
 * Plain generic singleton: the first access to Instance creates T with its parameterless
 * constructor, and later accesses return that same object.
 */
using System;
using UnityEngine;

namespace Melvator.UnityUtils
{
    public class Singleton<T> where T : new()
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = (T)Activator.CreateInstance<T>();//自己new
                }
                return _instance;
            }
        }
    }

}
