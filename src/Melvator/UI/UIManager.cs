/*
 * Lazily created singleton that owns every pop-up window under the NGUI root. Windows on screen
 * live in `opened`, whose last entry is the top one. Windows queued for later live in `pushed`,
 * and WaitPop moves the head of that queue into `opened` once nothing is open and the game is
 * idle. Windows with a ReusableUI component are cached by type name in `reuse` and only
 * deactivated on close, so a later Open or Push reactivates the same object. Every open runs
 * OpenProcess, and changes end in AlignDepth, which keeps this panel and its dim background one
 * depth under the top window.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Melvator.Util;
using Melvator.UnityUtils;
using Melvator.Farm;

using Melvator.UI.FloatingUI;
using Melvator.UI.Screen;
using Melvator.UI.Large;
using Melvator.Network;
using Melvator.Analytics;

namespace Melvator.UI {
	public class UIManager : MonoBehaviour {
		public delegate void UICloseCallback();

		static UIManager _instance;
		/// <summary>
		/// Built on first access from the prefab under StaticObjects.UIRoot, and null while that
		/// root is missing. If the prefab fails to load, the user is logged out and a bare
		/// component on a new GameObject is returned without being stored, so every later access
		/// repeats this path.
		/// </summary>
		public static UIManager Instance {
			get {
				if( null == _instance ) {
					var uiRoot = StaticObjects.UIRoot;

					if( null != uiRoot ) {
						var prefab = Assets.Load<GameObject>( "UI/Prefab/UI/UIManager.prefab" );
						if( null == prefab ) {
							User.Instance.Logout();

							var go = new GameObject();
							return go.AddComponent<UIManager>();
						}

						var obj = NGUITools.AddChild( uiRoot.gameObject, prefab );
						obj.name = "UIManager";

						_instance = obj.GetComponent<UIManager>();
					}
				}

				return _instance;
			}
		}
		/// <summary>
		/// The cached UIPanel is what AlignDepth reorders. Background, clicker and indicator stay
		/// hidden until the first window opens.
		/// </summary>
		void Awake() {
			panel = this.GetComponent<UIPanel>();

			if( null != background ) {
				background.gameObject.SetActive( false );
			}

			if( null != backgroundClicker ) {
				backgroundClicker.gameObject.SetActive( false );
			}

			if( null != indicator ) {
				indicator.SetActive( false );
			}
		}

		public UISprite background;
		public UIButton backgroundClicker;
		public GameObject indicator;
		private UIPanel panel;
		/// <summary>
		/// Nesting count for ShowIndicator/HideIndicator, never below zero.
		/// </summary>
		private int indicatorStackCount;

		public static bool IsLoaded = false;

		List<UIBase> opened = new List<UIBase>();
		List<UIBase> pushed = new List<UIBase>();

		/// <summary>
		/// Keyed by typeof(T).Name in Preload, Open and Push. CloseAll and WaitPop look entries up
		/// by GameObject name, which Open and Push set to the prefab name.
		/// </summary>
		Dictionary<string, ReusableUI> reuse = new Dictionary<string, ReusableUI>();
		Dictionary<GameObject, UICloseCallback> closeCallbackDict = new Dictionary<GameObject, UICloseCallback>();

		/// <summary>
		/// Destroys any cached windows before reloading, and the loads are asynchronous. An Open
		/// issued before a load finishes takes the synchronous prefab path below.
		/// </summary>
		public void Preload() {
			if (null != reuse) {
				foreach (KeyValuePair<string, ReusableUI> origin in reuse) {
					if (null != origin.Value && null != origin.Value.gameObject) {
						Destroy(origin.Value.gameObject);
					}
				}
				
				reuse.Clear();
			}

			Preload<AchievementUI>();
			Preload<BoardQuestUI>();
			Preload<QuestUI>();
			Preload<StorageUI>();
			Preload<RoadSideShopUI>();
		}
		private void Preload<T>() where T : MonoBehaviour {
			var typeName = typeof( T ).Name;
			// A missing prefab, or one without ReusableUI, leaves nothing cached. A cached window
			// is parked inactive under this manager.
			Assets.LoadAsync<GameObject>( "UI/Prefab/UI/" + typeName + ".prefab", (prefab)=>{
				if (prefab == null || reuse.ContainsKey(typeName)) {
					return;
				}

				var gameObject = NGUITools.AddChild(this.gameObject, prefab);
				gameObject.name = prefab.name;
				var ui = gameObject.GetComponent<ReusableUI>();

				if (null == ui) {
					Destroy(gameObject);
					return;
				}
				
				UIHelper.ChangeFont(gameObject);
				
				reuse.Add(typeName, ui);
				gameObject.SetActive(false);
			});
		}

		public T Open<T>() where T : MonoBehaviour {
			return this.Open<T>(null);
		}
		/// <summary>
		/// Returns null without opening when the top window has canLayered false. The callback is
		/// registered only on the prefab path, not when a cached window is reopened.
		/// </summary>
		public T Open<T>(UICloseCallback callback) where T : MonoBehaviour
		{
			var lastUI = this.opened.LastOrDefault();
			if (null != lastUI && !lastUI.canLayered) {
				return null;
			}

			string typeName = typeof(T).Name;
			if(reuse.ContainsKey(typeName)) {
				var reUI = reuse[typeName];
				reUI.gameObject.SetActive(true);
				reUI.Reopen();
				opened.Add(reUI);
				OpenProcess();
				return reUI.GetComponent<T>();
			}
			else {
				var prefab = Assets.Load<GameObject>("UI/Prefab/UI/" + typeName + ".prefab");
				if (prefab == null) {
					return null;
				}

				var openUI = Open(prefab);
				if(openUI == null) {
					return null;
				}

				if (null != callback) {
					closeCallbackDict.Add(openUI, callback);
				}

				// The first open of a reusable type caches it, so Close will hide it instead of
				// destroying it.
				if (!reuse.ContainsKey(typeName)) {
					ReusableUI reusable = openUI.GetComponent<ReusableUI>();
					if(null != reusable) {
						reuse.Add(typeName, reusable);
					}
				}
				return openUI.GetComponent<T>();
			}
		}

		/// <summary>
		/// The prefab must carry UIBase, otherwise the instance is destroyed and null is returned.
		/// </summary>
		public GameObject Open(GameObject prefab) {
			var obj = NGUITools.AddChild( this.gameObject, prefab );
			
			var ui = obj.GetComponent<UIBase>();
			if( ui == null )
			{
				Destroy( obj );
				return null;
			}

			obj.name = prefab.name;

			UIHelper.ChangeFont( obj );
			
			opened.Add( ui );
			
			OpenProcess();
			
			return obj;
		}
		
		/// <summary>
		/// Order: OnCloseUI, then the close callback, then removal from both lists, then hiding the
		/// background if nothing is left. A non-empty forcedTypeName destroys even a reusable
		/// window and drops its cache entry. Otherwise a reusable window is only deactivated, and
		/// the method returns before AlignDepth and WaitPop.
		/// </summary>
		public void Close(UIBase ui, string forcedTypeName = "")
		{
			if( null == ui )
			{
				return;
			}
			
			ui.OnCloseUI();

			UICloseCallback callback; 
			if (closeCallbackDict.TryGetValue(ui.gameObject, out callback)) {
				closeCallbackDict.Remove(ui.gameObject);
				callback();
			}

			if( pushed.Contains( ui ) )
			{
				pushed.Remove( ui );
			}
			opened.Remove( ui );
			
			if( opened.Count == 0 )
			{
				background.gameObject.SetActive( false );
				backgroundClicker.gameObject.SetActive( false );
			}

			ReusableUI reusable = ui.GetComponent<ReusableUI>();

			if(!string.IsNullOrEmpty(forcedTypeName)) {
				if(reusable != null) {
					Destroy(reusable);
				}

				if(reuse.ContainsKey(forcedTypeName)) {
					reuse.Remove(forcedTypeName);
				}

				Destroy(ui.gameObject);
			}
			else {
				if(reusable != null) {
					ui.gameObject.SetActive(false);
					return;
				}
				else {
					Destroy(ui.gameObject);
				}
			}

			AlignDepth();
			// Lets the next queued window appear now that one has closed.
			StartCoroutine( WaitPop() );
		}
		
		/// <summary>
		/// Close callbacks are not run here. Open windows get OnCloseUI, queued ones are destroyed
		/// without it, and cached windows survive, only deactivated.
		/// </summary>
		public void CloseAll()
		{
			foreach(KeyValuePair<string, ReusableUI> ui in reuse) {
				ui.Value.gameObject.SetActive(false);
			}

			foreach( UIBase ui in opened ) {
				if( null == ui ) {
					continue;
				}

				ui.OnCloseUI();

				if(reuse.ContainsKey(ui.name)) {
					continue;
				}
				Destroy( ui.gameObject );
			}
			
			opened.Clear();
			
			foreach( UIBase ui in pushed ) {
				if( null == ui ) {
					continue;
				}

				if(reuse.ContainsKey(ui.name)) {
					continue;
				}
				Destroy( ui.gameObject );
			}
			
			pushed.Clear();
			
			background.gameObject.SetActive( false );
			backgroundClicker.gameObject.SetActive( false );
			
			NetworkBehaviour.Instance.IsShowErrorPopup = false;
		}
		
		public void OnBackBtn() {
			if( opened.Count > 0 )
			{
				opened[ opened.Count - 1 ].OnBackBtn();
			}
		}
		
		/// <summary>
		/// Closes the top window only when its tag is "backgroundClick". Any other window stays and
		/// just has its depth realigned.
		/// </summary>
		public void OnClose() {
			if( opened.Count <= 0 ) {
				return;
			}
			
			UIBase ui = opened[ opened.Count - 1 ];
			
			if( ui.tag.Equals("backgroundClick") ) {
				Close( ui, string.Empty );
			}
			else {
				AlignDepth();
			}
		}
		
		/// <summary>
		/// Queues the window instead of showing it. A new instance is created inactive, and a
		/// cached one is queued as-is.
		/// </summary>
		public T Push<T>() where T : MonoBehaviour
		{
			string typeName = typeof(T).Name;
			if(reuse.ContainsKey(typeName)) {
				ReusableUI reusable = reuse[typeName];
				pushed.Add(reusable);
				StartCoroutine(WaitPop());
				return reusable.GetComponent<T>();
			}
			else {
				var prefab = Assets.Load<GameObject>("UI/Prefab/UI/" + typeName + ".prefab");
				if( prefab == null )
				{
					return null;
				}
				
				var obj = NGUITools.AddChild( this.gameObject, prefab );
				obj.name = prefab.name;
				obj.SetActive( false );
				UIHelper.ChangeFont( obj );
				
				var ui = obj.GetComponent<UIBase>();
				if( ui == null )
				{
					Destroy( obj );
					return null;
				}
				pushed.Add( ui );
				
				if (!reuse.ContainsKey(typeName)) {
					ReusableUI reusable = obj.GetComponent<ReusableUI>();
					if(null != reusable) {
						reuse.Add(typeName, reusable);
					}
				}

				StartCoroutine( WaitPop() );
				return obj.GetComponent<T>();
			}
		}
		
		/// <summary>
		/// Waits 0.4s, then while visiting or while the UI camera is inactive, plus 0.4s if items
		/// are dropping, then until no window is open. Each run shows at most one queued window.
		/// The open-count check and the dequeue happen in the same step, so a run resuming after
		/// another run has opened a window waits again.
		/// </summary>
		public IEnumerator WaitPop()
		{
			if( pushed.Count == 0 )
			{
				yield break;
			}
			
			yield return new WaitForSeconds( 0.4f );
			
			while( User.Instance.IsVisiting )
			{
				yield return new WaitForSeconds( 2.0f );
			}
			
			while( !MainCamera.Instance.uiCamera.gameObject.activeSelf )
			{
				yield return new WaitForSeconds( 2.0f );
			}

			if( StaticObjects.Instance.DropItemCount > 0 )
			{
				yield return new WaitForSeconds( 0.4f );
			}
			
			while( opened.Count > 0 )
			{
				yield return new WaitForSeconds( 0.4f );
			}
			
			if( pushed.Count == 0 )
			{
				yield break;
			}
			
			UIBase go = pushed[ 0 ];
			pushed.RemoveAt( 0 );
			
			// Skips entries whose window has since been destroyed, which then compare equal to
			// null.
			while( null == go )
			{
				if( pushed.Count == 0 )
				{
					yield break;
				}
				
				go = pushed[ 0 ];
				pushed.RemoveAt( 0 );
			}
			
			if( go == null )
			{
				yield break;
			}
			
			if(reuse.ContainsKey(go.name)) {
				go.GetComponent<ReusableUI>().Reopen();
			}
			
			go.gameObject.SetActive( true );
			
			opened.Add( go );

			OpenProcess();
			AlignDepth();
		}
		
		/// <summary>
		/// Example: Show, Show, Hide leaves the count at 1 with the indicator still visible, and a
		/// second Hide hides it. Only the first Show restarts the fade tween.
		/// </summary>
		public void ShowIndicator()
		{
			++indicatorStackCount;
			if( indicatorStackCount > 1 )
			{
				return;
			}
			
			if( null == indicator )
			{
				return;
			}
			
			indicator.gameObject.SetActive( true );
			
			TweenAlpha cipher = indicator.GetComponentInChildren< TweenAlpha >();
			if( cipher != null )
			{
				cipher.ResetToBeginning();
				cipher.PlayForward();
			}
		}
		
		public void HideIndicator()
		{
			if( indicatorStackCount > 0 )
			{
				--indicatorStackCount;
			}
			
			if( indicatorStackCount > 0 )
			{
				return;
			}
			
			if( null == indicator )
			{
				return;
			}
			
			indicator.gameObject.SetActive( false );
		}
		
		public void ClearIndicator()
		{
			indicatorStackCount = 0;
			
			if( null == indicator )
			{
				return;
			}
			
			indicator.gameObject.SetActive( false );
		}
		
		/// <summary>
		/// Returns null rather than an empty list when no open window has a T component.
		/// </summary>
		public List<T> GetOpenUIs<T>()
		{
			List<T> _ret = null;
			List<UIBase> _opens = opened.FindAll( ( UIBase x ) => { return null != x && null != x.GetComponent< T >(); } );
			if( _opens == null || _opens.Count <= 0 )
			{
				return null;
			}
			
			_ret = new List<T>();
			for( int i = 0 ; i < _opens.Count ; ++i )
			{
				T _ui = _opens[ i ].GetComponent< T >();
				if( _ui == null )
				{
					continue;
				}

				_ret.Add( _ui );
			}
			
			return _ret;
		}
		
		public int GetOpenUICount()
		{
			return opened.Count;
		}
		
		public int GetPushUICount()
		{
			return pushed.Count;
		}
		
		/// <summary>
		/// Only dequeues; the removed windows are not destroyed.
		/// </summary>
		public void ClearPushed< T >()
		{
			List<UIBase> _arrs = pushed.FindAll( ( UIBase x ) => { return null != x && null != x.GetComponent< T >(); } );
			foreach( UIBase _ui in _arrs )
			{
				pushed.Remove( _ui );
			}
		}
		
		/// <summary>
		/// Releases the camera, hides floating UI, lands the farm and hides FarmUI on every open.
		/// The background fades in over 0.5s only for the first window.
		/// </summary>
		void OpenProcess() {
			MainCamera.Instance.Release();
			FloatingUI.FloatingUI.Instance.HideAll();
			Farm.Farm.Instance.LandAll();
			FarmUI.Instance.Hide();
			
			if( opened.Count == 1 )
			{
				background.gameObject.SetActive( true );
				backgroundClicker.gameObject.SetActive( true );
				
				TweenAlpha tween = background.GetComponent<TweenAlpha>();
				tween.duration = 0.5f;
				tween.ResetToBeginning();
				tween.PlayForward();
			}
			
			AlignDepth();
		}
		
		/// <summary>
		/// Putting this panel one depth below the top window's panel draws the dim background just
		/// behind that window. The analytics log fires on every call, including after a close that
		/// re-exposes a lower window.
		/// </summary>
		void AlignDepth()
		{
			if( opened.Count == 0 )
			{
				return;
			}
			
			UIBase targetUI = opened[ opened.Count - 1 ];
			UIPanel uiPanel = targetUI.GetComponent< UIPanel >();
			if( null != uiPanel )
			{
				panel.depth = uiPanel.depth - 1;
			}

			Melvator.Analytics.Logger.UI.Open(targetUI.name);
		}

		public bool IsOpened<T>() {
			var name = typeof(T).Name;
			return IsOpened(name);
		}
		/// <summary>
		/// Counts only active windows, matched by GameObject name, so cached windows that are
		/// hidden read as not opened.
		/// </summary>
		public bool IsOpened(string name) {
			UIBase ui = opened.Find(x => null != x && x.gameObject.activeSelf && x.name.Equals(name));
			return null != ui;
		}

	}
}
