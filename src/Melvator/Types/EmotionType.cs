namespace Melvator.Types {
	/// <summary>
	/// 말풍선 타입
	/// 공룡 게임의 감정 표현과 동일한 표현식
	/// Notype이랑 Muscat은 없음.
	/// </summary>
	public enum EmotionType {
		Absentminded = 0,
		Sleep = 1,
		Tension = 2,
		Flash = 3,
		Flash2 = 4,
		Curious = 5,
		Flush,
		Love,
		Happy,
		Fear,
		Angry,
		Smiles,
		Surprise,
		Bighappy,
		Sad,
		Bliss,
		
		Count,
	}
}
