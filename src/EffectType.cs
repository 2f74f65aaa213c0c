/// <summary>
/// 불꽃놀이 이펙트의 종류: UI 텍스처(2D) 또는 3D 렌더러.
/// </summary>
public enum EffectType
{
	Effect_2d,
	Effect_3d,
}
