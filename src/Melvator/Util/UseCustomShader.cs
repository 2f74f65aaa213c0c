using System.Collections.Generic;
using UnityEngine;

namespace Melvator.Util
{
	/// <summary>
	/// Unlit 셰이더 대신 쓰는 Melvator 셰이더를 찾아 StaticObjects.ShaderCache 에 담는다.
	/// BatchObjectManager 가 "Unlit/..." 이름을 "Melvator/..." 로 바꿔 이 캐시에서 꺼낸다.
	/// </summary>
	public static class UseCustomShader
	{
		static readonly string[] ShaderStr = { "Melvator/Texture", "Melvator/Transparent" };

		public static void InitShaderStr()
		{
			var cache = new Dictionary<string, Shader>();
			foreach (var shaderName in ShaderStr)
			{
				var shader = Shader.Find(shaderName);
				if (shader != null)
					cache[shaderName] = shader;
			}
			StaticObjects.Instance.ShaderCache = cache;
		}
	}
}
