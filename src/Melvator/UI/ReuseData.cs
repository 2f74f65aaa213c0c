namespace Melvator.UI {
	/// <summary>
	/// 	ReusableUI 가 다시 열릴 때 쓸 값. 화면마다 이 클래스를 상속해 필요한 값을 담는다.
	/// </summary>
	public class ReuseData {
	}
}
