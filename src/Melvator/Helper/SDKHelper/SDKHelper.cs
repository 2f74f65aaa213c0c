using UnityEngine;
using System;
using System.Collections.Generic;

using Melvator;
using Melvator.Farm;
using Melvator.Helper.SDKHelper;
using Melvator.Structure;
using Melvator.Data;
using Melvator.IAP;
using Melvator.Action;
using Melvator.Response;
using Melvator.Struct;
using Melvator.Util;
using Melvator.Model;
using Melvator.UI;
using Melvator.UI.Large;
using Melvator.UI.small;
using CodeStage.AntiCheat.ObscuredTypes;
using Melvator.Types;
using Melvator.UnityUtils;

namespace Melvator.Helper.SDKHelper
{
    public abstract class SDKHelper
    {
        public string MyGuid;

        // SDK 호출이 실패했을 때 넘어오는 오류
        public class Error
        {
            public int code;
            public string message;
        }

        public abstract Struct.SDKType GetSdkType();

        /// <summary>
        /// 초기화
        /// </summary>
        public abstract void Initialize();

        /// <summary>
        /// 현재 설정된 SDK 설정 정보를 dictionary 형태로 반환함
        /// </summary>
        public abstract Dictionary<string, string> GetSDKConfigDictionary();

        /// <summary>
        /// 메인으로의 로그인
        /// loginCallback: 로그인 성공시 실행되는 callback
        /// errorCallback: 로그인 실패시 실행되는 callback(로그인 인터페이스 오류나 취소 등의 문제)
        /// </summary>
        /// <param name="type"></param>
        /// <param name="loginCallback"></param>
        /// <param name="errorCallback"></param>
        public abstract void Login(SocialType type, Action<string> loginCallback, Action<string, string> errorCallback);


        /// <summary>
        /// 메인 서버의 로그인
        /// loginCallback: 로그인 성공시 실행되는 callback
        /// errorCallback: 로그인 실패시 실행되는 callback
        /// </summary>
        /// <param name="code">서버에 저장된 ID</param>
        /// <param name="password">서버에 저장된 번호</param>
        /// <param name="loginCallback"></param>
        /// <param name="errorCallback"></param>
        public abstract void LoginWithCode(string code, string password, Action<string> loginCallback, Action<Error> errorCallback);


        /// <summary>
        /// 현재 계정과 연결된 provider user info
        /// </summary>
        public abstract void GetMyInfo(Action<SnsInfo> successCallback, Action<Error> errorCallback);

        /// <summary>
        /// 현재 계정의 플랜폼 정보를 받아옴
        /// </summary>
        public abstract void GetPlatformInfo(Action<Dictionary<PlatformType, SnsInfo>> successCallback, Action<Error> errorCallback);

        /// <summary>
        /// 플랫폼 연결
        /// </summary>
        public abstract void ConnectPlatform(PlatformType platformType, Action<object> successCallback,
            Action<Error> errorCallback);

        /// <summary>
        /// 플랫폼 연결 끊기
        /// </summary>
        public abstract void DisConnectPlatform(PlatformType platformType, Action<object> successCallback,
            Action<Error> errorCallback);

        /// <summary>
        /// 플랫폼(SNS 계정) 으로 메세지 전송
        /// </summary>
        public abstract void PostPlatform(string from, PlatformType platformType, string message, string code,
            Action<object> successCallback, Action<Error> errorCallback);

        /// <summary>
        /// 로그아웃
        /// </summary>
        public abstract void Logout(Action<bool, string, string> callback);

        /// <summary>
        /// 계정 삭제
        /// </summary>
        public abstract void Unregister(Action<bool, string, string> callback);

        public abstract void AccountSetting(Action<Error> errorCallback);

        public abstract void GetFriendList(Action<bool> callback, int maxNum);

        /// <summary>
        /// ActionLog 남기기
        /// </summary>
        public abstract void ActionLog(string type, Dictionary<string, string> parameters);

        /// <summary>
        /// 약관보기
        /// </summary>
        public abstract void ShowAgreement(AgreementType agreementType);

        /// <summary>
        /// 이용약관 동의시 호출
        /// </summary>
        public abstract void Agree(System.Action agreeCallback, Action<Error> errorCallback);

        /// <summary>
        /// 게임 이용 연령확인
        /// </summary>
        public abstract void SetAgeVerification(int yyyy, int mm, System.Action ageVerificationCallback, Action<Error> errorCallback);

        /// <summary>
        /// 상품 지불
        /// </summary>
        public abstract void StartProductPurchase(string productId, Action<Product> successCallback, Action<Error> errorCallback);

        /// <summary>
        /// 캐쉬사용
        /// </summary>
        public abstract void UseCash(int amount, string productName, Action<PaymentResult> useCashCallback, Action<Error> errorCallback);

        /// <summary>
        /// Open external webview
        /// </summary>
        public abstract void OpenWebview(int webviewId, string url);
        public abstract void CloseWebview(int webviewId);

        /// <summary>
        /// 테스트 코드
        /// </summary>
        public abstract void Test(System.Action successCallback, Action<Error> errorCallback);

        public abstract void IapInit();

        public StoreType GetStoreType()
        {
            return StoreType.GooglePlay;
        }
    }
}
