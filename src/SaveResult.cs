/// <summary>
/// 스크린샷을 안드로이드 갤러리에 넣은 결과 (addImageToGallery 의 반환값). 0 이 아니면 저장됨.
/// </summary>
public enum SaveResult
{
	NotSaved = 0,
}
