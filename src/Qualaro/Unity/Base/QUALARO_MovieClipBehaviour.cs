using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using pumpkin.display;
using pumpkin.swf;
using Qualaro.Unity.Utils;
using Qualaro.Unity.Render;
using Qualaro.Unity.Interface;
using pumpkin.events;

namespace Qualaro.Unity.Base
{

	public class QUALARO_MovieClipBehaviour : MovieClipBehaviour ,QUALARO_IUpdatable
	{
		#region パブリックプロパティ

		/// <summary>
		/// Only ever set to true, in SetExternalSwf.
		/// </summary>
		private bool		_isFreeFlg	=	false;
		
		/// <summary>
		/// When this object has a UIPanel, EqualizeAlphaAt copies the panel's alpha onto the movie
		/// clip each Update, and GetAlpha reports it.
		/// </summary>
		[SerializeField]
		private GameObject	_alphaSyncObject;
		
		[SerializeField]
		protected bool		_useClipping			=	false;
		/// <summary>
		/// When true, the movie clip alpha simply copies the panel alpha and the fade logic in
		/// EqualizeAlphaAt is skipped.
		/// </summary>
		[SerializeField]
		public bool			_simpleSyncAlphaObject	=	false;
		
		[SerializeField]
        [Tooltip("UseClippingがONで且つswf内で透過を使う場合指定してください")]
		protected bool		_useClippedTransparent  =   false;
		
		/// <summary>
		/// マテリアルのインスタンス化を初期化時のみ行う（アニメーション切り替えしない場合のみ） 
		/// </summary>
		[SerializeField]
		[Tooltip("マテリアルのインスタンス化を初期化時のみ行う（アニメーション切り替えしない場合のみ）")]
		protected bool		_useMaterialSetOnce		=	false;
		
		protected Shader	_shader;
		protected bool 		_isAwaked				=	false;
		protected bool		_useExternalSwf			=	false;
		protected WWWMovieClip	_wwwMovieClip;
		
		public int	isDefaultAnimation
		{
			get
			{
				return _isDefaultAnimation;
			}
			set
			{
				_isDefaultAnimation = value;
			}
		}
		
		public GameObject alphaSyncObject
		{
			get
			{
				return _alphaSyncObject;
			}
			set
			{
				_alphaSyncObject = value;
			}
		}
		
		public WWWMovieClip wwwMovieClip
		{
			get
			{
				return _wwwMovieClip;
			}
			set
			{
				_wwwMovieClip = value;
			}
		}
		
		/// <summary>
		/// Parallel lists shared by every instance: entry i of _swfName and entry i of _swfUrlName
		/// come from the same OnDestroy, and DestroySwfs later unloads them as a pair.
		/// </summary>
		private static ArrayList	_swfName		=	new ArrayList();
		private static ArrayList	_swfUrlName		=	new ArrayList();
		
		/// <summary>
		/// Per-URL count of live instances whose external swf loaded, shared across instances, so
		/// the last instance to be destroyed is the one that unloads.
		/// </summary>
		private static Dictionary<string,int>	_useSwfCount	=	new Dictionary<string, int>();
		
		public enum MCBBEvent
		{
			LOAD_COMPLETE	=	0,
			LOAD_ERROR		=	1,
			PLAYED			=	2,
		}
		
		public delegate void MCBBCallback(MCBBEvent e,QUALARO_MovieClipBehaviour target);
		
		protected	MCBBCallback	_mcbbCallback;
		/// <summary>
		/// Remembers the last frame or label handed to GotoAndStop or GotoAndPlay.
		/// </summary>
		protected	object 			_toFrame;
		
		public MCBBCallback mcbbCallback
		{
			get
			{
				return _mcbbCallback;
			}
			set
			{
				_mcbbCallback = value;
			}
		}
		
		protected	QUALARO_UnityRenderer	_unityRender;
		protected	QUALARO_McAnimationInfo	_lastAnimationInfo;
		
		public	QUALARO_McAnimationInfo lastAnimationInfo
		{
			get
			{
				return _lastAnimationInfo;	
			}
		}
		
		public bool useClipping
		{
			get
			{
				return _useClipping;
			}
			set
			{
				_useClipping = value;
				_LoadStenciShader();
			}
		}
		
		public QUALARO_UnityRenderer unityRender
		{
			get
			{
				// Uses the cached field when set; otherwise looks the component up on each access.
				return _unityRender ?? GetComponent<QUALARO_UnityRenderer>();
			}
		}
		
		public int depth
		{
			get
			{
				return unityRender.depth;
			}
			set
			{
				if(unityRender != null)
				{
					// -1 means no default yet, so only the first assignment records the renderer's
					// original depth.
					if(_defaultDepth == -1)
					{
						_defaultDepth = unityRender.depth;
					}
					unityRender.depth = value;
				}
			}
		}
		
		public int renderQueue
		{
			get
			{
				// -1 signals that no renderer component is present.
				return unityRender == null ? -1 : unityRender.renderQueue;
			}
			set
			{
				unityRender.renderQueue = value;
			}
		}
		
		private Material[] mats = null;
		
		protected int 	_isDefaultAnimation	=	0;
		
		/// <summary>
		/// -1 means no panel alpha has been seen yet; EqualizeAlphaAt uses it to tell a fading
		/// panel from a rising one.
		/// </summary>
		private float _prevPanelAlpha = -1;
		private Rect rectZero = new Rect(0,0,0,0);
		private Rect rectNone = new Rect(0,0,1,1);

		#endregion
		
		#region プロテクテッドなプロパティ
		
		#endregion
		
		#region プライベートプロパティ
		
		#endregion
		
		#region プライベート変数
		
		

		/// <summary>
		/// URL
		/// </summary>
		protected string					_url					=	string.Empty;
		
		/// <summary>
		/// 追跡しているラベル
		/// </summary>
		protected List< QUALARO_McAnimationInfo >		_targetLabels	=	new List< QUALARO_McAnimationInfo >();
		
		#endregion
		
		#region Unity処理
		protected int _defaultDepth = -1;
		
		/// <summary>
		/// Does nothing in edit mode; in play mode it names the movie clip after the GameObject,
		/// resets the draw scale and loads the stencil shader when clipping is on.
		/// </summary>
		public override void Awake()
		{
			if(!Application.isPlaying)
			{
				return;
			}
			base.Awake();
			
			movieClip.name	= name;
			drawScale		= Vector2.one;
			_isAwaked		= true;
			
			_LoadStenciShader();
		}
		
		/// <summary>
		/// Raises or lowers the count for key and returns the new value, never below 0. Lowering a
		/// key never counted returns 0. Example: two instances load the same URL (count 2);
		/// destroying one gives 1, destroying the other gives 0.
		/// </summary>
		private static int _updateUseCount(string key,bool add)
		{
			int count	=	0;
			if(add)
			{
				if( _useSwfCount.ContainsKey(key) )
				{
					++_useSwfCount[key];
				}
				else
				{
					_useSwfCount.Add(key,1);
				}
				count	=	_useSwfCount[key];
			}
			else
			{
				if( _useSwfCount.ContainsKey(key) )
				{
					--_useSwfCount[key];
					if( _useSwfCount[key] < 0 ) _useSwfCount[key]	=	0;
					count	=	_useSwfCount[key];
				}
			}
			return count;
		}
		
		/// <summary>
		/// Destroy時の処理
		/// </summary>
		public virtual void OnDestroy()
		{
			// A result of 0 means no other instance still uses this URL. That includes the default
			// empty _url, which was never counted.
			if( _updateUseCount(_url,false) <= 0)
			{
				if(_wwwMovieClip != null)
				{
					_wwwMovieClip.unload();
					Resources.UnloadAsset(GetComponent<GUITexture>());
					// Records the swf name and its URL together: DestroySwfs indexes both lists
					// with the same i.
					_swfName.Add(swf);
					_swfUrlName.Add(_url);
					// The materials getter returns per-renderer instances, so each is destroyed
					// and the emptied array is assigned back.
					var m	=	meshRenderer.materials;
					for(int i=0; i<m.Length; i++)
					{
						DestroyImmediate(m[i], true);
						m[i] = null;
					}
					meshRenderer.materials = m;
					DestroyImmediate(meshFilter,true);
					DestroyImmediate(meshRenderer,true);
				}
				else
				{
					// When no external swf was loaded, the swf name is still queued so DestroySwfs
					// can unload it.
					if(movieClip != null)
					{
						movieClip.removeAllChildren();
					}
					Resources.UnloadAsset(GetComponent<GUITexture>());
					_swfName.Add(swf);
					_swfUrlName.Add(_url);
					if(meshRenderer != null && meshRenderer.materials != null)
					{
						var m	=	meshRenderer.materials;
						for(int i=0; i<m.Length; i++)
						{
							DestroyImmediate(m[i], true);
							m[i] = null;
						}
						meshRenderer.materials = m;
					}
				}
			}
			// Runs whether or not the swf was released, freeing the material array cached by
			// SetStencilShader.
			DestroyMaterials();
		}
		
		/// <summary>
		/// Destroys the materials cached in mats and clears the cache, so the next SetStencilShader
		/// call fetches fresh instances.
		/// </summary>
		public void DestroyMaterials()
		{
			if(mats != null)
			{
				for(int i=0;i<mats.Length;++i)
				{
					DestroyImmediate(mats[i],true);
					mats[i]	=	null;
				}
				mats	=	null;
			}
		}
		
		/// <summary>
		///呼び出し専用：アニメーションのたびにインスタンスを更新する 
		/// </summary>
		public void SetUpdateMaterialsPerFraceMode()
		{
			_useMaterialSetOnce	=	false;
		}

		/// <summary>
		/// OnUpdate処理（Renderも制御できる参照があるときはそちらで処理）
		/// </summary>
		public virtual void OnUpdate(float delta)
		{
			if(!Application.isPlaying)
			{
				return;
			}
			
			// Removing an entry lowers both i and len, so the element moved into slot i is checked
			// next and none is skipped.
			int len = _targetLabels.Count;
			if(len != 0)
			{
				int i = 0;
				for(;i<len;++i)
				{
					
					if(_targetLabels[i].enabled == false)
					{
						_targetLabels.RemoveAt(i);
						--i;
						--len;
					}
					else
					if( _targetLabels[i].isEnd )
					{
						// Records the finished entry before the callback runs, so a handler can
						// read lastAnimationInfo.
						_lastAnimationInfo	=	_targetLabels[i];
						_OnAnimationEnded(_targetLabels[i].target,_targetLabels[i].targetLabel);
						_targetLabels.RemoveAt(i);
						--i;
						--len;
					}
					
					
				}
			}
		}
		public virtual void OnFixedUpdate(float delta)
		{

		}
		
		/// <summary>
		/// Per Frame処理
		/// </summary>
		public override void Update()
		{
			if(!Application.isPlaying)
			{
				return;
			}
			// Runs the base update first, then reapplies the stencil shader and syncs the alpha
			// every frame.
			base.Update();
			
			SetStencilShader();
			EqualizeAlphaAt();
		}
		
		protected void _LoadStenciShader()
		{
			//マスク対象
			if(_useClipping && _shader == null)
			{
				// Picks the transparent stencil variant when the swf uses transparency, and
				// applies it right away.
				if(_useClippedTransparent)
				{
					_shader	=	Resources.Load("Shaders/StencilTransparentTarget", typeof(Shader)) as Shader;
				}
				else
				{
					_shader	=	Resources.Load("Shaders/StencilTarget", typeof(Shader)) as Shader;
				}
				this.SetStencilShader();
			}
			else
			{
				_shader	= null;
			}
		}
		
		public void SetStencilShader()
		{
			if(!Application.isPlaying)
			{
				return;
			}
			
			if(_useClipping)
			{
				if(_shader == null)
				{
					_LoadStenciShader();
				}
				
				// With _useMaterialSetOnce, the instanced materials are fetched and given the
				// shader only on the first call; later calls just reassign the cached array.
				// Without it, new material instances are taken on every call.
				if( !_useMaterialSetOnce || (mats == null && _useMaterialSetOnce) )
				{
					mats	=	GetComponent<Renderer>().materials;
					int len = mats.Length;
					for(int i=0;i<len;++i)
					{
						mats[i].shader = _shader;
					}
				}
				GetComponent<Renderer>().materials = mats;
			}
		}
		#endregion

		#region アニメーション位置調整処理
        /// <summary>
        /// 実質アルファ値を取得する
        /// </summary>
		public float GetAlpha()
		{
			// Returns 1 when there is no sync object, no UIPanel on it, or no movie clip.
			if(!_alphaSyncObject) return 1f;
			
			UIPanel uip	=	_alphaSyncObject.GetComponent<UIPanel>();
			if( uip != null && movieClip != null)
			{
				return uip.alpha;
			}
			return 1;
		}

		public void EqualizeAlphaAt()
		{
			if(!_alphaSyncObject) return;
			
			UIPanel uip	=	_alphaSyncObject.GetComponent<UIPanel>();
			if( uip != null && movieClip != null)
			{
				if(_simpleSyncAlphaObject)
				{
					movieClip.alpha	=	uip.alpha;
				}
				else if(_isDefaultAnimation == 0)
				{
					// The first call only seeds _prevPanelAlpha, so that frame is treated as not
					// falling.
					if(_prevPanelAlpha == -1)
					{
						_prevPanelAlpha = uip.alpha;
					}
					
					// While the panel alpha falls, the clip gets panel alpha minus 1, clamped at
					// 0. Example: the panel goes from 0.8 to 0.6, giving -0.4, so the clip alpha
					// is 0. When the panel alpha rises or holds, say 0.6 to 0.8, the clip takes
					// 0.8.
					if(_prevPanelAlpha > uip.alpha)
					{
						float clipAlpha = uip.alpha - 1.0f;
						if(clipAlpha < 0)
						{
							clipAlpha	= 0.0f;
						}
						movieClip.alpha	=	clipAlpha;
					}
					else
					{
						movieClip.alpha	=	uip.alpha;
					}
					_prevPanelAlpha = uip.alpha;
					
				}

			}
		}
		#endregion
		
		#region アニメーション切り替え処理

		/// <summary>
		/// 外部ファイルをロードして表示する
		/// </summary>
		public void SetExternalSwf(string url,string mcName,MCBBCallback callback = null)
		{
			//URLが空なら無視する
			if(url == null || url.Equals(string.Empty))
			{
				return ;
			}
			
			// Replaces any earlier callback, so only the latest caller hears LOAD_COMPLETE or
			// LOAD_ERROR.
			_mcbbCallback		=	callback;
			_url				=	url;
			
			// Set before loading finishes, so until COMPLETE arrives the playback methods target
			// _wwwMovieClip, which may still be null, and then do nothing.
			_useExternalSwf		=	true;
			_isFreeFlg			=	true;
			
			// The callback runs after loading, and _url may have been changed by a later
			// SetExternalSwf call by then, so the count raised is that of the URL loaded. The
			// count is raised only on success, which keeps it paired with the decrement in
			// OnDestroy.
			QUALARO_MovieClipWrapper.CreateMovieClipFromWWW(url,mcName,e =>
            {
				if( e.type.Equals(CEvent.COMPLETE) )
				{
					_updateUseCount(url,true);
					_wwwMovieClip		=	e.target as WWWMovieClip;
					// The loaded clip is added as a child of this behaviour's own movie clip.
					movieClip.addChild(_wwwMovieClip);
					DispatchEvent(MCBBEvent.LOAD_COMPLETE);
				}
				else if(e.type.Equals(ErrorEvent.ERROR))
				{
					DispatchEvent(MCBBEvent.LOAD_ERROR);
				}
			});
		}
		
		/// <summary>
		/// ロード完了等の処理が完了したときの通知イベントを発火させる
		/// </summary>
		protected void DispatchEvent(MCBBEvent e)
		{
			if(_mcbbCallback != null)
			{
				_mcbbCallback(e,this);
			}
		}
		
		/// <summary>
		/// 指定フレームに移動して停止する
		/// </summary>
		/// <param name='to'>
		/// To.フレーム指定には数値、もしくはラベルを指定可能
		/// </param>
		public void GotoAndStop(object to,MovieClip mc = null,bool removeTargetLabel = false)
		{
			// Target order: the explicit mc, then this behaviour's movie clip, or the loaded
			// external clip once SetExternalSwf has been called.
			MovieClip t	=	mc != null ? mc : (!_useExternalSwf ? this.movieClip : _wwwMovieClip);
			
			if(removeTargetLabel)
			{
				_RemoveTargetLabel(t);
			}
			if(t != null)
			{
				_toFrame	= to;
				t.gotoAndStop(to);
			}
		}
		
		public void Play(MovieClip mc = null,string targetLabel = "",MCBBCallback callback = null)
		{
			MovieClip t	=	mc != null ? mc : (!_useExternalSwf ? this.movieClip : _wwwMovieClip);
			
			if(t != null)
			{
				if(callback != null)
				{
					_mcbbCallback	=	callback;
				}
				// The label is registered before play starts, so OnUpdate can detect the end and
				// dispatch PLAYED.
				if(!targetLabel.Equals(string.Empty))
				{
					SetTargetLabel(t,targetLabel);
				}
				t.play();
			}
		}
		
		
		public void GotoAndPlay(	object to,
		                        	MovieClip mc = null,
									string targetLabel = "",
		                        	MCBBCallback callback = null)
		{
			MovieClip t	=	mc != null ? mc : (!_useExternalSwf ? this.movieClip : _wwwMovieClip);
			if(t != null)
			{
				if(callback != null)
				{
					_mcbbCallback	=	callback;
				}
				if(!targetLabel.Equals(string.Empty))
				{
					SetTargetLabel(t,targetLabel);
				}
				_toFrame	= to;
				t.gotoAndPlay(to);
			}
		}
		
		public void Stop(MovieClip mc = null,bool removeTargetLabel = false)
		{
			MovieClip t	=	mc != null ? mc : (!_useExternalSwf ? this.movieClip : _wwwMovieClip);
			if(removeTargetLabel)
			{
				_RemoveTargetLabel(t);
			}
			if(t!=null)
			{
				t.stop();
			}
		}
		
		/// <summary>
		/// A label starting with '!' ends when the clip leaves that label rather than when it
		/// reaches it.
		/// </summary>
		public void SetTargetLabel(MovieClip mc,string targetLabel)
		{
			_targetLabels.Add( new QUALARO_McAnimationInfo(mc,targetLabel) );
		}
		
		/// <summary>
		/// フレームラベル登録を解除する
		/// </summary>
		/// <param name='mc'>
		/// Mc.全てのラベルのイベントを破棄
		/// </param>
		protected virtual void _RemoveTargetLabel(MovieClip mc)
		{
			// Entries are only disabled here; OnUpdate removes them on its next pass without
			// firing their callbacks.
			int i=0;
			int len = _targetLabels.Count;
			// Disables every entry for mc.
			for(i=0;i<len;++i)
			{
				if(_targetLabels[i].target == mc)
				{
					_targetLabels[i].enabled = false;
				}
			}
		}
		
        /// <summary>
        /// アニメーション終了時に呼ばれる
        /// （anim終了時に呼ばれる）        
        /// サブクラスではオーバーライドして使用する
        /// </summary>
		protected virtual void _OnAnimationEnded(MovieClip mc,string label)
		{
			DispatchEvent(MCBBEvent.PLAYED);
		}
		#endregion
		
		#region MovieClipデバッグ
		
		public static List<string> GetFrameLabels(MovieClip mc)
		{
			List<string> list = new List<string>();
			// Visits frames 0 to totalFrames-1 and keeps each non-empty label once, in first-seen
			// order.
			int lastFrame = mc.totalFrames;
			for(int f=0;f<lastFrame;++f)
			{
				mc.setFrame(f);
				if(mc.currentLabel == null || mc.currentLabel == string.Empty)
				{
					continue;
				}
				if(list.IndexOf(mc.currentLabel) < 0)
				{
					list.Add(mc.currentLabel);
				}
			}
			// Leaves the clip at frame 1, not at the frame it showed before the call.
			mc.setFrame(1);
			return list;
		}
		
		public static string GetFrameLabelsStr(MovieClip mc)
		{
			string ret = string.Empty;
			List<string> list = GetFrameLabels(mc);
			foreach(string s in list)
			{
				// Example: labels "a" and "b" give "a/ b/ ".
				ret += s + "/ ";
			}
			return ret;
		}

		public string DumpAllSymbols(DisplayObjectContainer doc,int depth = 0,string log = "")
		{
			if(doc == null){return "\n";}
			int i=0;
			int dp = depth;
			string dpStr = string.Empty;
			// Indents four spaces per depth level; depth 2 gives eight spaces.
			while(dp-- != 0)
			{
				dpStr += "    ";
			}
			
			log = log + dpStr + doc.name + "\n";
			
			int nc = doc.numChildren;
			for(i=0;i<nc;++i)
			{
				// A child that is not a container comes back as null and adds only a line break.
				DisplayObjectContainer c = doc.getChildAt<DisplayObjectContainer>(i);
				log = log +DumpAllSymbols(c,depth + 1,string.Empty) + "\n";
			}
			// Each recursive call writes its own subtree to the file, so nested names are written
			// once per ancestor level as well.
			QUALARO_Debug.WriteLogToFile(log, string.Empty);
			return log;
		}
		
		public static void DestroySwfs()
		{
			for(int i=0;i<_swfName.Count;++i)
			{
				// Entries under "Swfs/Common/" are not unloaded, yet they are dropped from the
				// lists below along with the rest.
				if(((string)_swfName[i]).StartsWith("Swfs/Common/"))
					continue;

                QUALARO_MovieClipWrapper.RemoveAssetBundle((string)_swfUrlName[i]);
				QUALARO_AssetManager.ClearCacheByKey((string)_swfUrlName[i]);
				MovieClipPlayer.unloadSwf((string)_swfName[i]);
			}
			_swfName	=	new ArrayList();
			_swfUrlName	=	new ArrayList();
		}
		#endregion
	}
	#region 補助クラス
	public class QUALARO_McAnimationInfo
	{
		public bool isNot;
		public bool loop;
		public MovieClip target;
		public string toLabel		=	string.Empty;
		public string targetLabel	=	string.Empty;
		public bool enabled			=	true;
		
		public QUALARO_McAnimationInfo(MovieClip mc,string label)
		{
			// Example: "!idle" gives isNot true and targetLabel "idle". Replace strips every '!',
			// not just the leading one.
			isNot			=	label.IndexOf('!') == 0;
			targetLabel		=	isNot ? label.Replace("!",string.Empty) : label;
			target			=	mc;
		}
		
		public bool isEnd
		{
			get
			{
				// For a '!' entry the animation counts as ended as soon as the current label
				// differs from targetLabel; otherwise it ends once they match.
				if(isNot)
				{
					return !target.currentLabel.Equals(targetLabel);
				}
				else
				{
					return target.currentLabel.Equals(targetLabel);
				}
			}
		}
	}
	#endregion
}
