using System.Text;

namespace Melvator
{
	// 소셜 아이디 정보
	public class SocialInfo
	{
		// SocialType: 소셜 플랫폼 (구글, 페북 등등) 
		// Uid: 유저 아이디 (고유값)
		public Types.SocialType SocialType { get; set; }
		public string Uid { get; set; }

		// << 오버라이드 >>
		// 두 인스턴스(Instance)의 동일성(Identity)을 구분짓는 기준을 변경하기 위해
		// 다음 3개의 메서드(Function)를 오버라이드합니다.
		// 적절히 오버라이드할 경우 인스턴스들을
		// 개체의 동일성(ReferenceEquals) 방식이 아닌
		// 값의 동일성(Equals) 방식으로 비교할 수 있습니다.
		// Equals: 두 SocialInfo 인스턴스의 값이 서로 같으면 True입니다.
		public override bool Equals(object obj)
		{
			// Try Cast.
			SocialInfo socialInfo = obj as SocialInfo;
			if (socialInfo == null)
			{
				return false;
			}

			// 타입(Type)과 값(Value)의 비교를 수행하여 결과를 반환합니다.
			if (this.Uid == null || socialInfo.Uid == null)
			{
				return false;
			}

			if (this.SocialType.Equals(socialInfo.SocialType) && this.Uid.Equals(socialInfo.Uid))
			{
				return true;
			}

			return false;
		}

		// GetHashCode: SocialType 과 Uid 값으로 계산한 HashCode를 반환합니다.
		public override int GetHashCode()
		{
			return GetHashCodeInternal(this.SocialType.GetHashCode(), this.Uid.GetHashCode());
		}

		// 해시코드를 계산합니다.
		static int GetHashCodeInternal(int key1, int key2)
		{
			unchecked
			{
				int num = 2119410281;

				num = -1521134295 * num + key1;
				num += (num << 10);
				num ^= (num >> 6);

				num = -1521134295 * num + key2;
				num += (num << 10);
				num ^= (num >> 6);

				return num;
			}
		}

		// Create: 두 인자 socialType, uid 의 SocialInfo 인스턴스를 생성합니다.
		public static SocialInfo Create(Types.SocialType socialType, string uid)
		{
			SocialInfo instance = new SocialInfo();
			instance.SocialType = socialType;
			instance.Uid = uid;

			return instance;
		}

		// ToString: SocialType.Uid 형식의 Key값을 출력합니다.
		public override string ToString()
		{
			StringBuilder socialKey = new StringBuilder();
			socialKey.Append(this.SocialType.ToString());
			socialKey.Append(".");
			socialKey.Append(this.Uid);

			return socialKey.ToString();
		}
	}
}
