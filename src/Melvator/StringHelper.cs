using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace Melvator
{
	// 문자열 가공 도우미.
	public static class StringHelper
	{
		// NGUI 색 코드 ([ff0000], [ff0000ff]) 와 닫는 코드 ([-])
		private static readonly Regex ColorCodeRegex = new Regex(@"\[[0-9a-fA-F]{6}([0-9a-fA-F]{2})?\]");
		private const string ColorEndCode = "[-]";
		// 한글 초성 (ㄱ ~ ㅎ) 순서
		private const string InitialConsonants = "ㄱㄲㄴㄷㄸㄹㅁㅂㅃㅅㅆㅇㅈㅉㅊㅋㅌㅍㅎ";

		// 1234567 => "1,234,567"
		public static string Numbering(long value)
		{
			return value.ToString("#,##0");
		}

		public static string Numbering(double value)
		{
			return value.ToString("#,##0.##");
		}

		// 색 코드 시작 위치 => (닫는 코드 위치, 색 코드). 위치는 모두 원래 문자열 기준.
		public static Dictionary<int, KeyValuePair<int, string>> GetColorCodes(string text)
		{
			var colorCodes = new Dictionary<int, KeyValuePair<int, string>>();
			foreach (Match match in ColorCodeRegex.Matches(text))
			{
				int endPos = text.IndexOf(ColorEndCode, match.Index + match.Length);
				if (endPos < 0)
					endPos = text.Length;
				colorCodes[match.Index] = new KeyValuePair<int, string>(endPos, match.Value);
			}
			return colorCodes;
		}

		public static string RemoveColorCodePair(string text)
		{
			return ColorCodeRegex.Replace(text, string.Empty).Replace(ColorEndCode, string.Empty);
		}

		// 서로게이트 쌍(이모지 대부분)과 기호·딩뱃 영역 (U+2600 ~ U+27BF), 변형 선택자를 지운다.
		public static string RemoveEmoji(string text)
		{
			if (string.IsNullOrEmpty(text))
				return text;
			return Regex.Replace(text, @"[\uD800-\uDBFF][\uDC00-\uDFFF]|[\u2600-\u27BF]|[\uFE00-\uFE0F]|\u200D", string.Empty);
		}

		public static string RemoveNonAlphaNumeric(string text)
		{
			if (string.IsNullOrEmpty(text))
				return text;
			return Regex.Replace(text, "[^a-zA-Z0-9]", string.Empty);
		}

		// "₩1,200" => "₩" : 가격 문자열에서 숫자와 자릿점을 지운다.
		public static string RemovePriceNumber(string price)
		{
			if (string.IsNullOrEmpty(price))
				return string.Empty;
			return Regex.Replace(price, @"[0-9.,\s]", string.Empty);
		}

		// 초성만 입력해도 찾도록 검색어를 정규식으로 바꾼다. "ㄱ나" => "[가-깋]나"
		public static string GetInitialConsonantPattern(string keyword)
		{
			var pattern = new StringBuilder();
			foreach (char c in keyword)
			{
				int index = InitialConsonants.IndexOf(c);
				if (index < 0)
				{
					pattern.Append(Regex.Escape(c.ToString()));
					continue;
				}
				// 한 초성에 중성 21 × 종성 28 = 588 글자
				char first = (char)('가' + index * 588);
				char last = (char)(first + 587);
				pattern.Append('[').Append(first).Append('-').Append(last).Append(']');
			}
			return pattern.ToString();
		}
	}
}
