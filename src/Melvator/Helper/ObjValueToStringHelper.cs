/*
 * Builds a multi-line debug string describing one value: a header with the given instance name and
 * the type argument, then either the value itself, a collection count, or one line per public
 * field. GetMemberInfo picks the branch and hands its StringBuilder to the private helpers, which
 * append to it and return the finished text.
 */
using System;
using System.Text;
using System.Reflection;
using System.Collections;


namespace Melvator.Helper {
    internal class ObjValueToStringHelper {
        #region Constructor
        public ObjValueToStringHelper() { }
        #endregion

        #region Public
        /// <summary>
        /// 오브젝트 정보를 제공합니다. 
        /// </summary>
        /// <typeparam name="T"> 오브젝트 타입 </typeparam>
        /// <param name="Object"> 오브젝트 </param>
        /// <param name="InstanceName"> 인스턴스 이름 </param>
        public static string GetMemberInfo<T>(T Object, string InstanceName) {
            // Every branch starts from this header; for example, the name hp with T as int gives
            // lines naming hp and System.Int32.
            StringBuilder builder = new StringBuilder();
            builder.Append(string.Format(" \n Object Name : {0} \n", InstanceName));
            builder.Append(string.Format("Object Type : {0} \n", typeof(T).ToString()));
            // A null argument stops here with the value shown as NULL, so no reflection runs on
            // it.
            if (Object == null) {
                return builder.Append(string.Format("Object Value : {0} ", "NULL")).ToString();
            }

            // These checks test the type argument T, not the runtime type, so an int passed as
            // object goes to the field-reflection path instead.
            if (typeof(int).IsAssignableFrom(typeof(T)) || typeof(string).IsAssignableFrom(typeof(T)) || typeof(float).IsAssignableFrom(typeof(T)) || typeof(Enum).IsAssignableFrom(typeof(T))) {
                builder.Append(string.Format("Object Value : {0}", Object.ToString()));
                return builder.ToString();
            }

            if (typeof(ICollection).IsAssignableFrom(typeof(T))) {
                ICollection collection = Object as ICollection;
                if (collection == null) {
                    return null;
                }
                return GetMemberInfoByCollection<ICollection>(collection, builder);
            }

            return GetMemberInfoByConstruct<T>(Object, builder);
        }
        #endregion

        #region Private
        /// <summary>
        /// Lists only public fields, since GetFields without binding flags returns nothing else,
        /// and properties are not shown. Null fields print NULL, and collection fields print their
        /// Count instead of their contents.
        /// </summary>
        private static string GetMemberInfoByConstruct<T>(T obj, StringBuilder builder) {
            FieldInfo[] fields = obj.GetType().GetFields();
            for (int i = 0; i < fields.Length; i++) {
                builder.Append(string.Format("Field Name : {0}  / ", fields[i].Name));
                object value = fields[i].GetValue(obj);
                if (value == null) {
                    value = "NULL";
                } else if (typeof(ICollection).IsAssignableFrom(value.GetType())) {
                    int count = 0;
                    ICollection collection = value as ICollection;
                    if (collection != null) {
                        count = collection.Count;
                    }
                    builder.Append(string.Format("Field Collection Count : {0}\n", count));
                    continue;
                }
                builder.Append(string.Format("Field Value : {0}\n", value));
            }
            return builder.ToString();
        }

        /// <summary>
        /// Appends only the element count; for example, a three-item list gives Object Count : 3.
        /// </summary>
        private static string GetMemberInfoByCollection<T>(T obj, StringBuilder builder) where T : ICollection {
            string count = obj.Count.ToString();
            builder.Append(string.Format("Object Count : {0}", count));
            return builder.ToString();
        }
        #endregion
    }
}
