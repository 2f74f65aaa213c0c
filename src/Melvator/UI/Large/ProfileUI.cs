/*
 * Shows and edits the player's profile. Start fills the picture, level, ID and statistic labels
 * from User once. The name and status message can be submitted to the server either from NGUI
 * input events or through a polled mobile keyboard. A picked photo arrives through
 * NativeToolkit.OnImagePicked, which is subscribed in Start and removed in OnClose; the photo is
 * center-cropped to a square, uploaded as PNG, cached under the returned URL and drawn over the
 * default sprite in a UITexture. Other buttons open related screens, several of which close this
 * one.
 */
using UnityEngine;
using System.Collections;
using Melvator.Action;
using Melvator.Farm;
using Melvator.Response;
using Melvator.UI.small;
using Melvator.UI.Screen;
using Melvator.GameAction.User;
using Melvator.Data;
using Melvator.Model;
using Melvator.Types;
using Melvator.Util;
using System;
using System.Collections.Generic;

namespace Melvator.UI.Large {
    public class ProfileUI : UIBase {
        /// <summary>
        /// 프로필 사진
        /// </summary>
        public GameObject ProfileObject;

        /// <summary>
        /// 유저 레벨
        /// </summary>
        public UILabel labelLevel;
        /// <summary>
        /// 유저 ID
        /// </summary>
        public UILabel labelUid;
        /// <summary>
        /// 유저 닉네임
        /// </summary>
        public UIInput inputName;
        /// <summary>
        /// 유저 닉네임 길이
        /// </summary>
        public UILabel labelNameLength;
        /// <summary>
        /// 유저 상태메시지
        /// </summary>
        public UIInput inputComment;
        /// <summary>
        /// 유저 상태메시지 길이
        /// </summary>
        public UILabel labelCommentLength;

        /// <summary>
        /// 팔로우 카운트
        /// </summary>
        public UILabel labelFollows;
        /// <summary>
        /// 팔로워 카운트
        /// </summary>
        public UILabel labelFollowers;
        /// <summary>
        /// 큐르톤 카운트
        /// </summary>
        public UILabel labelMelvator;
        /// <summary>
        /// 데코 카운트
        /// </summary>
        public UILabel labelDeco;
        /// <summary>
        /// 업적 카운트
        /// </summary>
        public UILabel labelAchievement;

        /// <summary>
        /// 스티커 도감 카운트
        /// </summary>
        public UILabel labelStickerCount;

        /// <summary>
        /// 누적 큐르 획득량
        /// </summary>
        public UILabel labelTotalGameMoneys;
        /// <summary>
        /// 누적 작물 수확량
        /// </summary>
        public UILabel labelTotalCrops;
        /// <summary>
        /// 누적 큐르톤 육성량
        /// </summary>
        public UILabel labelTotalQltons;
        /// <summary>
        /// 누적 큐르톤 식사량
        /// </summary>
        public UILabel labelTotalFoods;
        /// <summary>
        /// 누적 원기 획득량
        /// </summary>
        public UILabel labelTotalHappySeconds;
        /// <summary>
        /// 이번 주 로그인 누적일 
        /// </summary>
        public UILabel labelWeeklyLoginCount;
        /// <summary>
        /// 이번 달 총 로그인수
        /// </summary>
        public UILabel labelMonthlyLoginCount;
		/// <summary>
		/// 프로필 사진 변경 버튼
		/// </summary>
		public GameObject BtnPicture;

        /// <summary>
        /// 모바일 키보드
        /// </summary>
        private TouchScreenKeyboard keyboard;

        /// <summary>
        /// 최종적으로 데이터를 적용할 대상
        /// </summary>
        private UIInput targetInput;

        /// <summary>
        /// UI 닫기를 실행합니다.
        /// </summary>
        public void OnClose () {
            // 프로필사진 변경기능 해제
            NativeToolkit.OnImagePicked -= ImagePicked;
            // The image handler is removed just before this, so picks finishing after the close no
            // longer reach this screen.
            UIManager.Instance.Close(this);
        }

        private void Start () {
            // 프로필사진 변경기능 등록
            NativeToolkit.OnImagePicked += ImagePicked;

            // Every value set in Start is read once and not refreshed while the screen stays open.
            Profile.SetProfile (this, ProfileObject, User.Instance.Info.ProfileUrl);
            labelLevel.text = User.Instance.Info.Level.ToString ();

            inputName.value = User.Instance.Info.Name;
            inputComment.value = User.Instance.Info.Comment;

            int melvatorCount = User.Instance.GetMelvatorCount ();
            labelFollows.text = User.Instance.FollowCount.ToString ();
            labelFollowers.text = User.Instance.FollowerCount.ToString ();
            labelMelvator.text = melvatorCount.ToString ();
            labelDeco.text = User.Instance.GetDecoCount ().ToString ();
            labelAchievement.text = User.Instance.GetCompleteAchievementsCount ().ToString ();
            // Guarded because the label may be unassigned on this prefab; in that case the sticker
            // count is simply not shown.
            if(null != labelStickerCount){
                // 스티커 수집 정보
                labelStickerCount.text = User.Instance.Info.StickerCount.ToString ();
            }

            int initGameMoney = 0;
            UserInitData userInitData = null;
            // Total earned game money leaves out the starting amount from the UserInit entry "0".
            // Example: TotalGameMoney 5000 with a starting amount of 1000 shows 4000; with no
            // entry nothing is subtracted.
            if (ConstData.Instance.UserInit.TryGetValue ("0", out userInitData) && userInitData != null) {
                initGameMoney = userInitData.GameMoney;
            }
            UserStatusModel status = User.Instance.Status;
            labelTotalGameMoneys.text = (status.TotalGameMoney - initGameMoney).ToString ();
            labelTotalCrops.text = status.TotalCrops.ToString ();
            // The total raised count reuses the current character count instead of a value from
            // status.
            labelTotalQltons.text = melvatorCount.ToString ();
            labelTotalFoods.text = status.TotalFoods.ToString ();
            labelTotalHappySeconds.text = status.TotalEarnedHappySecond.ToString ();
            labelUid.text = L.Format("Label.Uid", User.Instance.UserId);

            // 이번 주 로그인 누적일
            if (labelWeeklyLoginCount != null) {
                var rewardType = User.Instance.LoginRewardType;
                // The weekly count is visible only for NewUser and ReturnedUser reward types,
                // though its text is set in every case.
                labelWeeklyLoginCount.gameObject.SetActive(
                    rewardType == LoginRewardType.NewUser || 
                    rewardType == LoginRewardType.ReturnedUser
                );
                labelWeeklyLoginCount.text = User.Instance.LoginRewardDay.ToString();
            }
            
            // 이번 달 총 로그인수
            if (labelMonthlyLoginCount != null) {
                // Unlike the weekly label, the monthly count is always made visible when the label
                // is assigned.
                labelMonthlyLoginCount.gameObject.SetActive(true);
                labelMonthlyLoginCount.text = User.Instance.LoginMonthlyRewardCount.ToString ();
            }

			if (BtnPicture != null) {
				// The picture button appears only when SystemOption enables profile picture
				// updates.
				BtnPicture.SetActive (SystemOption.OpenUpdateProfilePictureFeature);
			}
        }
        /// <summary>
        /// 닉네임 변경 - UI
        /// </summary>
        public void OnSubmitName () {
            // Cleaning the input first means newline and emoji removal happen before the empty or
            // unchanged check and before the value is sent.
            OnChangeName ();
            StartCoroutine ("SubmitNameAsync");
        }

        /// <summary>
        /// 닉네임 변경 - 서버
        /// </summary>
        private IEnumerator SubmitNameAsync () {
            // An empty name, or one equal to the current name, sends nothing and shows no
            // indicator.
            if (string.IsNullOrEmpty (inputName.value) || inputName.value.Equals (User.Instance.Info.Name)) {
                yield break;
            }

            UIManager.Instance.ShowIndicator();

            var action = new UserNameSubmitAction (User.Instance.Context, inputName.value);
            action.GameObject = this.gameObject;

            var helper = new ActionHelper<Melvator.Response.ResponseBase>(action, false, false);
            yield return helper.StartCoroutine (
                response => {
                    UIManager.Instance.HideIndicator();
                    AlertUI alert = UIManager.Instance.Open<AlertUI>();
                    if(alert != null){
                        alert.Show(L.Get("Profile.Name.Changed"));
                    }

                    // The local name and the farm screen's name display change only after the
                    // server accepts the new name.
                    User.Instance.Info.Name = inputName.value;
                    FarmUI.Instance.userState.RefreshName ();
                    return true;
                },
                response =>
                {
                    UIManager.Instance.HideIndicator();
                    // A duplicate name shows its own alert and returns true; any other failure
                    // only hides the indicator and returns false.
                    if (response.Result == Melvator.Types.ResultType.DuplicateName)
                    {
                        AlertUI alert = UIManager.Instance.Open<AlertUI>();
                        if (alert != null)
                        {
                            alert.Show(L.Get("ResultType.DuplicateName.Text"));
                        }
                        return true;
                    }
                    return false;
                }
            );
        }

        /// <summary>
        /// 상태메시지 변경 - UI
        /// </summary>
        public void OnSubmitComment () {
            // Same cleaning-before-send order as the name submit.
            OnChangeComment ();
            StartCoroutine ("SubmitCommentAsync");
        }

        /// <summary>
        /// 상태메시지 변경 - 서버
        /// </summary>
        private IEnumerator SubmitCommentAsync () {
            // Unlike the name, an empty status message is sent, so it can be cleared; only an
            // unchanged value is skipped.
            if (inputComment.value.Equals (User.Instance.Info.Comment)) {
                yield break;
            }

            UIManager.Instance.ShowIndicator();

            var action = new UserCommentSubmitAction (User.Instance.Context, inputComment.value);
            action.GameObject = this.gameObject;


            var helper = new ActionHelper<Melvator.Response.ResponseBase>(action, false, false);
            yield return helper.StartCoroutine (
                response => {
                    AlertUI alert = UIManager.Instance.Open<AlertUI>();
                    if(alert != null){
                        alert.Show(L.Get("Profile.Comment.Changed"));
                    }

                    // The local comment changes only in the success handler.
                    User.Instance.Info.Comment = inputComment.value;
                    return true;
                }
            );

            // Hidden after the request finishes whatever its result, because no failure handler is
            // passed.
            UIManager.Instance.HideIndicator();
        }

        public void OnClickName () {
            // targetInput tells CheckKeyboardStatus which field gets the typed text and which
            // submit to run.
            this.targetInput = this.inputName;
            OpenTouchScreenKeyboard ();
        }

        public void OnClickComment () {
            this.targetInput = this.inputComment;
            OpenTouchScreenKeyboard ();
        }

        /// <summary>
        /// 모바일 기기의 소프트 키보드를 엽니다.
        /// </summary>
        private void OpenTouchScreenKeyboard () {
            // Stops every coroutine on this component before starting the poll, so only one
            // keyboard poll runs; a pending submit or upload coroutine also stops here.
            StopAllCoroutines ();
            StartCoroutine ("CheckKeyboardStatus");
        }

        /// <summary>
        /// 키보드가 닫혔는지를 체크합니다.
        /// </summary>
        private IEnumerator CheckKeyboardStatus () {
            // Opens with the field's current text, then checks every 0.1 seconds until the
            // keyboard reports done or canceled.
            this.keyboard = TouchScreenKeyboard.Open (this.targetInput.value, TouchScreenKeyboardType.Default);

            while (this.keyboard != null) {
                if (this.keyboard.done) {
                    // On done, the text is copied into the field and the matching submit runs,
                    // which cleans the text before sending.
                    this.targetInput.value = this.keyboard.text;

                    if (this.targetInput == this.inputName) {
                        OnSubmitName ();
                    } else if (this.targetInput == this.inputComment) {
                        OnSubmitComment ();
                    }
                    break;
                }

                // A canceled keyboard leaves the field unchanged and submits nothing.
                if (this.keyboard.wasCanceled) break;

                yield return new WaitForSeconds (0.1f);
            }

            // Cleared on every exit path so the next click starts with a fresh keyboard and
            // target.
            this.keyboard = null;
            this.targetInput = null;
        }

        /// <summary>
        /// 닉네임 입력값 변경시
        /// </summary>
        public void OnChangeName () {
            // Runs on every edit. The counter shows the cleaned length against the field limit,
            // for example 7/12 for a seven-character name with a limit of 12.
            inputName.value = inputName.value.Replace("\n", string.Empty);
            inputName.value = StringHelper.RemoveEmoji(inputName.value);
            labelNameLength.text = string.Format ("{0}/{1}", inputName.value.Length, inputName.characterLimit);
        }

        /// <summary>
        /// 상태메시지 입력값 변경시
        /// </summary>
        public void OnChangeComment () {
            // Same cleaning and counter as the name field, applied to the status message.
            inputComment.value = inputComment.value.Replace("\n", string.Empty);
            inputComment.value = StringHelper.RemoveEmoji(inputComment.value);
            labelCommentLength.text = string.Format ("{0}/{1}", inputComment.value.Length, inputComment.characterLimit);
        }

        public void OnCashInfo () {
            // Opens the currency summary without closing the profile, unlike the sticker and
            // reward screens.
            OptionCashInfoUI ui = UIManager.Instance.Open<OptionCashInfoUI>();
        }

        public void OnStickerInfo () {
            StickerBookUI ui = UIManager.Instance.Open<StickerBookUI>();
            if (ui != null) {
                // Shows the player's own sticker book, then closes the profile.
                ui.Show(User.Instance.UserId, false);
            }
            this.OnClose ();
        }

        /// <summary>
        /// 이번달 로그인 보상 정보보기
        /// </summary>
        public void OnLoginMonthlyRewardInfo () {
            LoginMonthlyRewardUI ui = UIManager.Instance.Open<LoginMonthlyRewardUI>();
            if (ui != null) {
                // DisableEffect is set on reward screens opened from here.
                ui.DisableEffect = true;
            }

            this.OnClose ();
        }

        /// <summary>
        /// 이번주 로그인 보상 정보보기
        /// </summary>
        public void OnLoginWeeklyRewardInfo () {
            // Normal users get a plain message and the profile stays open; new or returned users
            // get their reward screen and the profile closes.
            switch (User.Instance.LoginRewardType) {
                case LoginRewardType.Normal:
                CommonUI.Show(L.Get("LoginReward.Title"), L.Get("LoginReward.NoReward"));
                    break;
                case LoginRewardType.NewUser:
                case LoginRewardType.ReturnedUser:
                    {
                        LoginRewardForNewReturnedUserUI ui = UIManager.Instance.Open<LoginRewardForNewReturnedUserUI>();
                        if (ui != null) {
                            ui.DisableEffect = true;
                        }
                        this.OnClose ();
                        break;
                    }
            }
        }

		/// <summary>
		/// 프로필 이미지 변경
		/// </summary>
		public void OnPicture () {
            // The picker starts only once the permission check calls back. The chosen image comes
            // back through OnImagePicked to ImagePicked, not to this method.
            StaticObjects.Instance.CheckAndroidPermission(new EventDelegate(() =>
            {
                NativeToolkit.PickImage();
            }));
		}

        /// <summary>
        /// 상태표시기 나타냄
        /// </summary>
        public void ShowCommentIndicator()
        {
            // Each missing step (prefab, child object, component) returns silently, leaving no
            // indicator.
            GameObject prefab = Assets.Load<GameObject>("UI/Prefab/UI/PointFacilityIndicator.prefab");
            if (prefab == null)
            {
                return;
            }

            GameObject obj = NGUITools.AddChild(inputComment.transform.parent.gameObject, prefab);
            if (obj == null)
            {
                return;
            }

            PointFacilityIndicator indicator = obj.GetComponent<PointFacilityIndicator>();
            if (indicator == null)
            {
                return;
            }

            // The indicator is attached under the comment field's parent and aimed at the field
            // with the two offsets passed.
            indicator.Show(inputComment.transform, new Vector3(10, 40, 0), new Vector3(10, 60, 0));
		}

        public enum ImageFilterMode : int {
            /// <summary>
            /// Only Average is used here, by CenterCrop.
            /// </summary>
            Nearest = 0,
            Biliner = 1,
            Average = 2,
        }
        /// <summary>
        /// 이미지 선택됨
        /// </summary>
        /// <param name="img">선택한 이미지</param>
        private void ImagePicked(Texture2D img, string path) {
            // "Cancelled"는 사용자가 프로필사진 찍는걸 취소할때 나타나는 값
            // 이 경우와 data를 null로 넘길경우 처리하는 부분
            if (img == null || path.Equals("Cancelled") || !gameObject.activeSelf) {
                // An inactive screen is also ignored, so a pick that finishes while it is hidden
                // changes nothing.
                return;
            }

            UIManager.Instance.ShowIndicator();
            // The crop size comes from the ProfileImageCropSize setting, with 110 passed alongside
            // the key. The indicator shown above is hidden in either response handler.
            img = CenterCrop(img, Melvator.Data.SettingData.GetSettingValueAsInteger("ProfileImageCropSize", 110));
            StartCoroutine(ProfileUploadCoroutine(img));
        }

        private IEnumerator ProfileUploadCoroutine(Texture2D img) {
            // The uploaded bytes are the cropped square, not the original photo.
            byte[] bytes = img.EncodeToPNG();

            var action = new UserProfileUploadAction(User.Instance.Context, bytes);
            var helper = new ActionHelper<ResponseUserProfileUpload>(
                action,
                /*indicator*/false,
                /*showErrMsg*/false
            );

            yield return helper.StartCoroutine(
                response =>
                {
                    // The new URL and the customized flag are stored, and the cropped texture is
                    // written to CacheHelper under that URL.
                    User.Instance.Info.ProfileUrl = response.Url;
                    User.Instance.Info.IsProfileCustomized = true;
                    CacheHelper.WriteTexture2D(User.Instance.Info.ProfileUrl, img);

                    // slot으로 대체시키면 ProfileObject의 레퍼런스가 사라진다. 그래서 ProfileObject의 크기,피봇,깊이를 받아놓는다
            UISprite defaultImage = ProfileObject.GetComponent<UISprite>();
                    // Size, depth and pivot are read before the sprite is hidden, so the texture
                    // can take its place exactly.
                    int w = defaultImage.width;
                    int h = defaultImage.height;
                    int d = defaultImage.depth;
                    UIWidget.Pivot pivot = defaultImage.pivot;

                    // 스프라이트 보이는걸 처리
                    defaultImage.enabled = false;
                    // 텍스쳐 얻기. 이미 있으면 그걸쓰고 없으면 newTexture 만들어준다
                    UITexture newTexture = ProfileObject.GetComponentInChildren<UITexture>();
                    if (newTexture == null)
                    {
                        // An existing child texture from an earlier upload is reused, so repeated
                        // uploads don't stack extra widgets.
                        newTexture = NGUITools.AddChild<UITexture>(ProfileObject);

                    }
                    // 이전 텍스쳐 object 제거
                    if (newTexture.mainTexture != null)
                    {
                        // Destroys the previously uploaded texture before the new one replaces it
                        // on the widget.
                        DestroyImmediate(newTexture.mainTexture);
                    }
                    newTexture.mainTexture = img;
                    // 텍스쳐 영역이 처음에는 말끔한 1:1비율이어서 자연스러운 비율로 바꾼다
                    newTexture.keepAspectRatio = UIWidget.AspectRatioSource.Free;
                    // 원래의 깨끗한 픽셀로 바꾼다
                    newTexture.MakePixelPerfect();
                    // 크기가 커지니까 원래 sprite의 width,height로 고쳐준다
                    newTexture.width = w;
                    // MakePixelPerfect sizes the widget to the texture, for example 110x110; these
                    // lines restore the sprite's size so the layout doesn't shift.
                    newTexture.height = h;
                    // 리사이즈되면 자동으로 움직이도록 등록
                    newTexture.autoResizeBoxCollider = true;
                    // new-texture가 앞으로 나오도록 설정
                    newTexture.depth = d + 1;

                    // Pivot(위치) 스프라이트 위치로 설정
                    newTexture.pivot = pivot;
                    newTexture.enabled = true;

                    UIManager.Instance.HideIndicator();

                    return true;
                },
                response => 
                {
                    // On failure only the indicator is hidden; the stored URL and the shown
                    // picture stay as they were.
                    UIManager.Instance.HideIndicator();

                    return false;
                }            
            );
        }

        /// <summary>
        /// Scales the image so its shorter side equals targetSize, then cuts a centered square.
        /// Example: 400x300 with 110 gives scale 0.3667 and a 147x110 image; width is larger, so
        /// the crop starts at x=(147-110)/2=18, y=0.
        /// </summary>
        private Texture2D CenterCrop(Texture2D source, int targetSize) {
            float scale = (float)targetSize / (float)Math.Min(source.width, source.height);
            Texture2D resizedTexture = ResizeTexture(source, ImageFilterMode.Average, scale);
            Color[] pixels;
            if(source.width > source.height) {
                pixels = resizedTexture.GetPixels((resizedTexture.width - targetSize) / 2, 0, targetSize, targetSize);
            } else {
                pixels = resizedTexture.GetPixels(0, (resizedTexture.height - targetSize) / 2, targetSize, targetSize);
            }
            Destroy(resizedTexture);
            Destroy(source);
            // The result is RGB24, so any alpha in the picked image is dropped.
            Texture2D finalTexture = new Texture2D(targetSize, targetSize, TextureFormat.RGB24, false);
            finalTexture.SetPixels(0, 0, targetSize, targetSize, pixels);
            finalTexture.Apply();
            return finalTexture;
        }

        /// <summary>
        /// 텍스쳐 이미지 리사이즈하기. 파라미터로 1이면 원본, 2가면 두배, 0.5면 반만큼의 이미지를 리턴함
        /// </summary>
        private static Texture2D ResizeTexture(Texture2D pSource, ImageFilterMode pFilterMode, float pScale) {
            // Each new side is the old side times pScale, rounded. Destination pixel i is read
            // row-major as (i mod width, floor(i/width)) and mapped to a source point by the ratio
            // of source to destination size.
            int i;
            //*** Get All the source pixels    
            Color[] aSourceColor = pSource.GetPixels (0);
            Vector2 vSourceSize = new Vector2 (pSource.width, pSource.height);

            //*** Calculate New Size    
            float xWidth = Mathf.RoundToInt (pSource.width * pScale);
            float xHeight = Mathf.RoundToInt (pSource.height * pScale);

            //*** Make New    
            Texture2D oNewTex = new Texture2D ((int)xWidth, (int)xHeight, TextureFormat.RGBA32, false);
            int iLength = (int)xWidth * (int)xHeight;
            Color[] aColor = new Color[iLength];

            //*** Make dst pixel's uv unit    
            Vector2 vPixelUV = new Vector2 (vSourceSize.x / xWidth, vSourceSize.y / xHeight);

            //*** Make coordinates list of nearest point.   
            Vector2 vPixelPoint;
            vPixelPoint = new Vector2 ();

            for (i = 0; i < iLength; i++) {
                //*** 변환이 적용될 src pixel 좌표 구함
                float xX = (i % xWidth);
                float xY = Mathf.Floor (i / (float)xWidth);
                //*** Get Src Pixel ColorIndex

                vPixelPoint.x = xX / xWidth * vSourceSize.x;
                vPixelPoint.y = xY / xHeight * vSourceSize.y;


                //*** Get Pixel
                if (pFilterMode == ImageFilterMode.Nearest) {
                    //*** 단순히 이웃좌표의 픽셀 취함   
                    vPixelPoint.x = Mathf.Round (vPixelPoint.x);
                    // Nearest mode takes the single source pixel at the rounded point.
                    vPixelPoint.y = Mathf.Round (vPixelPoint.y);
                    int yy = (int)(vPixelPoint.y * vSourceSize.x + vPixelPoint.x);
                    aColor [i] = aSourceColor [yy];
                } else if (pFilterMode == ImageFilterMode.Biliner) {
                    //*** 쌍선형 보간법
                    float fraction_x = vPixelPoint.x - Mathf.Floor (vPixelPoint.x);
                    float fraction_y = vPixelPoint.y - Mathf.Floor (vPixelPoint.y);
                    int yy = (int)(Mathf.Floor (vPixelPoint.y) * vSourceSize.x + Mathf.Floor (vPixelPoint.x));
                    int yy1 = (int)(Mathf.Floor (vPixelPoint.y) * vSourceSize.x + Mathf.Ceil (vPixelPoint.x));
                    int i2 = (int)(Mathf.Ceil (vPixelPoint.y) * vSourceSize.x + Mathf.Floor (vPixelPoint.x));
                    int i3 = (int)(Mathf.Ceil (vPixelPoint.y) * vSourceSize.x + Mathf.Ceil (vPixelPoint.x));
                    // Bilinear mode blends the four surrounding source pixels, first across x and
                    // then across y, by the fractional parts of the point.
                    aColor [i] = Color.Lerp (Color.Lerp (aSourceColor [yy], aSourceColor [yy1], fraction_x), 
                        Color.Lerp (aSourceColor [i2], aSourceColor [i3], fraction_x), fraction_y);
                } else if (pFilterMode == ImageFilterMode.Average) {
                    //*** 평균값    
                    int x_Start = (int)Mathf.Max (Mathf.Floor (vPixelPoint.x - vPixelUV.x * 0.5f), 0);
                    int x_End = (int)Mathf.Min (Mathf.Ceil (vPixelPoint.x + vPixelUV.x * 0.5f), vSourceSize.x);
                    int y_Start = (int)Mathf.Max (Mathf.Floor (vPixelPoint.y - vPixelUV.y * 0.5f), 0);
                    int y_End = (int)Mathf.Min (Mathf.Ceil (vPixelPoint.y + vPixelUV.y * 0.5f), vSourceSize.y);
                    Color color = new Color ();
                    float ReadyColNum = 0;
                    for (int y = y_Start; y < y_End; y++) {
                        for (int x = x_Start; x < x_End; x++) {
                            color += aSourceColor [(int)(y * vSourceSize.x + x)];
                            ReadyColNum++;
                        }
                    }
                    // Dividing by the number of pixels summed gives their mean color.
                    aColor [i] = color / ReadyColNum;
                }
            }
            // The array is filled in the same row-major order that GetPixels used to read the
            // source, so it can be written in one call.
            oNewTex.SetPixels (aColor);
            oNewTex.Apply ();
            return oNewTex;
        }
    }
}
