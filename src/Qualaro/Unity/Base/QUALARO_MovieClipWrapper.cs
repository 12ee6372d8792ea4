/*
 * Wraps a single MovieClip so callers can move, size, scale, attach and play it without checking
 * for null first, and keeps a static registry of loaded AssetBundles that every wrapper shares.
 * Bundles added to the registry are also registered with the MovieClip root resource loader, which
 * is how `new MovieClip(swfPath, symbolName)` can then find symbols inside them. A wrapper holds
 * nothing until one of the Init methods assigns a clip; AddChildTo can be called before that
 * because it waits in a coroutine. OnUpdate must be called every frame from outside: it detects
 * the end of a watched label or a play-to-stop transition and reports it through the animation
 * delegate.
 */
using System.Collections.Generic;

using System.Collections;
using UnityEngine;

using pumpkin;
using pumpkin.display;
using pumpkin.events;
using pumpkin.swf;

namespace Qualaro.Unity.Base
{
    /// <summary>
    /// MovieClipをラップするクラス
    /// 煩雑になりがちなMovieClipの操作を補助する
    /// </summary>
    public class QUALARO_MovieClipWrapper : Interface.QUALARO_IUpdatable
    {
        /// <summary>
        /// The wrapped clip. It stays null until an Init method assigns it, and Init and
        /// RemoveFromParent(true) set it back to null. Every property and operation below checks it
        /// before use.
        /// </summary>
        protected MovieClip         _selfObject;
        /// <summary>
        /// Width and height as they were right after initialisation. They are captured once by
        /// _SetDefaultSize, so later resizing or scaling does not change them.
        /// </summary>
        protected Vector2           _defaultSize;

        /// <summary>
        /// The active end-of-animation watch. It is null when nothing is watched, and OnUpdate
        /// either clears it or replays it once the watched label ends.
        /// </summary>
        protected QUALARO_McAnimationInfo   _animationInfo = null;
        public delegate void OnMcAnimation(QUALARO_MovieClipWrapper mcWrapper, string label);
        protected OnMcAnimation _animationDelegate;
        /// <summary>
        /// The clip's isPlaying value from the previous OnUpdate. Comparing against it catches the
        /// playing-to-stopped edge, so "animation_stop" fires once per stop instead of every frame
        /// while stopped.
        /// </summary>
        protected bool _lastFramePlaying;

        /// <summary>
        /// The index starts at -1 and is only stored and returned by this class.
        /// </summary>
        protected int _index = -1;

        /// <summary>
        /// AssetBundle管理用Dictionary
        /// </summary>
        private static Dictionary<string, AssetBundle> _assetBundles = new Dictionary<string, AssetBundle>();

        // ======================================== ::

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public QUALARO_MovieClipWrapper() {}

        // ======================================== ::
        /// <summary>
        /// Index
        /// </summary>
        public int              index
        {
            get { return _index;    }
            set { _index = value;   }
        }

        /// <summary>
        /// 名前
        /// </summary>
        public string           name
        {
            get
            {
                // With no clip, the getter returns placeholder text and the setter below does
                // nothing.
                return (_selfObject != null) ? _selfObject.name : "no instance";
            }
            set
            {
                if (_selfObject != null) _selfObject.name = value;
            }
        }

        /// <summary>
        /// 本体
        /// </summary>
        public MovieClip        selfObject
        {
            get
            {
                return _selfObject;
            }
        }

        /// <summary>
        /// x座標
        /// </summary>
        public float    x
        {
            get
            {
                // x and y read as 0 without a clip.
                return (_selfObject == null) ? 0 : _selfObject.x;
            }
            set
            {
                if (_selfObject != null) _selfObject.x = value;
            }
        }

        /// <summary>
        /// y座標
        /// </summary>
        public float    y
        {
            get
            {
                return (_selfObject == null) ? 0 : _selfObject.y;
            }
            set
            {
                if (_selfObject != null) _selfObject.y = value;
            }
        }

        /// <summary>
        /// 横幅
        /// </summary>
        public float    width
        {
            get
            {
                // Width, height and both scales read as -1 without a clip, which lets callers tell
                // a missing clip apart from a real size.
                return (_selfObject == null) ? -1 : _selfObject.width;
            }
            set
            {
                if (_selfObject != null) _selfObject.width = value;
            }
        }

        /// <summary>
        /// 縦幅
        /// </summary>
        public float    height
        {
            get
            {
                return (_selfObject == null) ? -1 : _selfObject.height;
            }
            set
            {
                if (_selfObject != null) _selfObject.height = value;
            }
        }

        /// <summary>
        /// 表示スケール
        /// </summary>
        public float    scaleX
        {
            get
            {
                return (_selfObject == null) ? -1 : _selfObject.scaleX;
            }
            set
            {
                if (_selfObject != null) _selfObject.scaleX = value;
            }
        }

        /// <summary>
        /// 表示スケール
        /// </summary>
        public float    scaleY
        {
            get
            {
                return (_selfObject == null) ? -1 : _selfObject.scaleY;
            }
            set
            {
                if (_selfObject != null) _selfObject.scaleY = value;
            }
        }

        /// <summary>
        /// アニメーションイベント（アニメーション終了時に発飛してくる<baseMcWrapper/ string label>）
        /// </summary>
        public OnMcAnimation        animationDelegate
        {
            // This property is write-only, and assigning it replaces any earlier handler instead
            // of combining with it. The handler receives the watched target label when that label
            // ends, or "animation_stop" when the clip stops playing.
            set { _animationDelegate = value; }
        }

        // ======================================== ::

        /// <summary>
        /// <para>テクスチャ指定でMovieClip描画</para>
        /// </summary>
        /// <param name="mc"></param>
        /// <param name="texture"></param>
        /// <param name="offsetX"></param>
        /// <param name="offsetY"></param>
        public static void DrawTexture(MovieClip mc, Texture2D texture, float offsetX = 0.5f, float offsetY = 0.5f)
        {
            // A null clip or null texture draws nothing.
            if (mc == null || texture == null) return;

            int textureSize_w = texture.width;
            int textureSize_h = texture.height;

            // Draws the whole texture (UV 0..1) at its pixel size, shifted by the offsets given as
            // fractions of that size. For example, a 200x100 texture with the default 0.5/0.5
            // lands at (-100,-50), so it is centred on the clip origin, while 0/0 puts its
            // top-left corner at the origin.
            mc.graphics.drawRectUV(texture,
                                new Rect(0, 0, 1, 1),
                                new Rect(-textureSize_w * offsetX, -textureSize_h * offsetY, textureSize_w, textureSize_h));
        }

        /// <summary>
        /// MovieClipのラベル一覧
        /// </summary>
        /// <param name="mc"></param>
        public static List<string> GetFrameLabels(MovieClip mc)
        {
            List<string> _labels = new List<string>();
            
            // Collects labels by moving the playhead through every frame index in turn, so this
            // disturbs the clip's current position.
            int frameCount = mc.totalFrames;
            for (int i = 0; i < frameCount; i++)
            {
                mc.setFrame(i);
                // Frames with no label are skipped.
                if (mc.currentLabel == null || mc.currentLabel == string.Empty) continue;

                // Each label is recorded once, in order of first appearance; a label that spans
                // frames 1 to 10 appears only once.
                if (_labels.IndexOf(mc.currentLabel) < 0)
                {
                    _labels.Add(mc.currentLabel);
                }
            }
            // Afterwards the clip is left on frame 1, whatever frame it was on before the call.
            mc.setFrame(1);
            return _labels;
        }

        /// <summary>
        /// MovieClipのラベル一覧
        /// </summary>
        /// <param name="mc"></param>
        public static string GetFrameLabelsString(MovieClip mc)
        {
            string _labels = string.Empty;
            var labelList = GetFrameLabels(mc);
            foreach (var lavelName in labelList)
            {
                // Every label is followed by "/ ", including the last: ["idle","walk"] gives
                // "idle/ walk/ ". No labels gives an empty string.
                _labels += lavelName + "/ ";
            }
            return _labels;
        }

        /// <summary>
        /// AssetBundleを加える
        /// </summary>
        /// <param name="key"></param>
        /// <param name="ab"></param>
        public static void AddAssetBundle(string key, AssetBundle ab)
        {
            // A key already registered with a non-null bundle is left as it is, so the same bundle
            // is not registered twice.
            if(_assetBundles.ContainsKey(key) && _assetBundles[key] != null) return;
            _assetBundles.Add(key, ab);

            (MovieClip.rootResourceLoader as BuiltinResourceLoader).addAssetBundle(ab);
        }

        /// <summary>
        /// AssetBundleを削除
        /// </summary>
        /// <param name="key"></param>
        public static void RemoveAssetBundle(string key)
        {
            // Unknown keys and null entries are ignored.
            if (!_assetBundles.ContainsKey(key)) return;
            AssetBundle assetBundle = _assetBundles[key];
            if (assetBundle == null) return;

            try
            {
                (MovieClip.rootResourceLoader as BuiltinResourceLoader).removeAssetBundle(assetBundle);
                // The bundle is unregistered from the loader before it is unloaded. Unload(false)
                // frees only the bundle itself, and assets already loaded from it, such as clips
                // in use, stay alive.
                assetBundle.Unload(false);

                // If any step throws, the exception is swallowed and the key may stay in the
                // registry, so ExistsAssetBundle can still return true for it.
                _assetBundles[key] = null;
                _assetBundles.Remove(key);
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// 全てのAssetBundleを削除
        /// </summary>
        public static void RemoveAssetBundleAll()
        {
            BuiltinResourceLoader loader = MovieClip.rootResourceLoader as BuiltinResourceLoader;

            // Unlike RemoveAssetBundle, there is no try/catch here; an exception stops the loop
            // and the registry is not reset.
            foreach(KeyValuePair<string, AssetBundle> pair in _assetBundles)
            {
                if (pair.Value != null)
                {
                    loader.removeAssetBundle(pair.Value);
                    pair.Value.Unload(false);
                }
            }
            // The registry is replaced after the loop instead of having entries removed during it,
            // because changing a Dictionary while enumerating it throws.
            _assetBundles = new Dictionary<string, AssetBundle>();
        }

        public static bool ExistsAssetBundle(string key)
        {
            // This is true only for a key that holds a non-null bundle.
            return _assetBundles.ContainsKey(key) && _assetBundles[key] != null;
        }

        /// <summary>
        /// <para>SWFファイルからuMotion4用のMovieClip作成(WWW版)</para>
        /// </summary>
        /// <param name="url"></param>
        /// <param name="callback"></param>
        public static void CreateMovieClipFromWWW(string url, string mcName, System.Action<CEvent> callback)
        {
            // WWWMovieClip loads from the URL asynchronously. The same callback receives the event
            // both on error and on completion, so the caller must check the event type.
            WWWMovieClip mc = new WWWMovieClip(url, mcName, true);

            mc.addEventListener(ErrorEvent.ERROR, delegate (CEvent e)
            {
                if (callback != null) callback(e);
            });

            mc.addEventListener(CEvent.COMPLETE, delegate (CEvent e)
            {
                (e.target as WWWMovieClip).name = mcName;
                // Before the callback runs on completion, the clip is renamed to mcName.
                if (callback != null) callback(e);
            });
        }

        /// <summary>
        /// <para>uMotion用のSWFファイルからMovieClip作成</para>
        /// <para>優先の順</para>
        /// <para>AssetBundle</para>
        /// <para>uMotion StreamingAsset</para>
        /// <para>Resources</para>
        /// </summary>
        /// <param name="swfDirPath"></param>
        /// <param name="symbolName"></param>
        /// <returns></returns>
        public static MovieClip CreateMovieClipFromAssetBundle(string bundlePath, string swfDirPath, string symbolName)
        {
            // The bundle is loaded synchronously only if it is not registered yet. The clip is
            // built whether or not that load succeeded, and whether the symbol then resolves
            // depends on what the resource loader can find.
            if(!ExistsAssetBundle(bundlePath))
            {
                var ab = Utils.QUALARO_AssetManager.LoadAssetBundle(bundlePath);
                if (ab != null) AddAssetBundle(bundlePath, ab);
            }

            return new MovieClip(swfDirPath, symbolName);
        }

        /// <summary>
        /// <para>AssetBundleを取得（未読み込みなら読み込む）</para>
        /// </summary>
        /// <param name="bundlePath"></param>
        /// <returns></returns>
        public static AssetBundle GetAssetBundle(string bundlePath)
        {
            // Returns the registered bundle, or loads and registers it first. It returns null if
            // the load fails.
            AssetBundle ab = null;

            if (!ExistsAssetBundle(bundlePath))
            {
                ab = Utils.QUALARO_AssetManager.LoadAssetBundle(bundlePath);
                if (ab != null) AddAssetBundle(bundlePath, ab);
            }
            else
            {
                ab = _assetBundles[bundlePath];
            }

            return ab;
        }

        /// <summary>
        /// <para>AssetBundleからMovieClip作成（非同期処理）</para>
        /// </summary>
        /// <param name="bundlePath"></param>
        /// <param name="swfDirPath"></param>
        /// <param name="symbolName"></param>
        /// <param name="callback"></param>
        public static void CreateMovieClipFromAssetBundleAsync(string bundlePath, string swfDirPath, string symbolName, System.Action<MovieClip> callback = null)
        {
            if (!ExistsAssetBundle(bundlePath))
            {
                // The callback still receives a newly built clip when the bundle failed to load
                // (assetBundle null).
                Utils.QUALARO_AssetManager.LoadAssetBundleAsync(bundlePath, delegate (AssetBundle assetBundle)
                {
                    if (assetBundle != null)
                    {
                        AddAssetBundle(bundlePath, assetBundle);
                    }

                    if (callback != null)
                    {
                        callback(new MovieClip(swfDirPath, symbolName));
                    }
                });
            }
            else
            {
                // When the bundle is already registered, creation is delayed by one frame, so the
                // callback does not run before this method returns.
                Utils.QUALARO_Action.CallWaitForOneFrame(() =>
                {
                    MovieClip mc = new MovieClip(swfDirPath, symbolName);
                    if (callback != null)
                    {
                        callback(new MovieClip(swfDirPath, symbolName));
                    }
                });
            }
        }

        // ======================================== ::
        # region Lifecycle

        /// <summary>
        /// 生成メソッド
        /// </summary>
        public QUALARO_MovieClipWrapper Create()
        {
            // Each Create overload is an instance method that builds and returns a separate new
            // wrapper; the wrapper it is called on is left unchanged.
            QUALARO_MovieClipWrapper instance = new QUALARO_MovieClipWrapper();
            instance.Init();
            return instance;
        }

        /// <summary>
        /// 生成メソッド
        /// </summary>
        public QUALARO_MovieClipWrapper Create(MovieClip obj)
        {
            QUALARO_MovieClipWrapper instance = new QUALARO_MovieClipWrapper();
            instance.InitWithObject(obj);
            return instance;
        }

        /// <summary>
        /// 生成メソッド
        /// </summary>
        public QUALARO_MovieClipWrapper Create(string bundlePath, string swfPath, string symbolName)
        {
            QUALARO_MovieClipWrapper instance = new QUALARO_MovieClipWrapper();
            instance.InitWithAssetBundle(bundlePath, swfPath, symbolName);
            return instance;
        }

        /// <summary>
        /// 終了処理
        /// </summary>
        public virtual void Destroy()
        {
            // Detaches the clip from its parent and drops the reference, since RemoveFromParent
            // cleans up by default.
            RemoveFromParent();
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public virtual void Init()
        {
            // Any clip held before is detached from the display list, so re-initialising a wrapper
            // does not leave an orphan on screen. _animationInfo and the delegate are not reset
            // here.
            if (_selfObject != null && _selfObject.parent != null)
            {
                _selfObject.parent.removeChild(_selfObject);
            }

            _selfObject = null;
        }

        /// <summary>
        /// MovieClipインスタンスで初期化
        /// </summary>
        /// <param name="obj"></param>
        public virtual void InitWithObject(MovieClip obj)
        {
            Init();
            // The clip is assigned after Init has cleared the old one, and its size is captured
            // after that.
            _selfObject = obj;

            // 初期幅保持
            _SetDefaultSize();
        }

        /// <summary>
        /// assetsパスとリンケージ名で初期化
        /// </summary>
        /// <param name="swfPath"></param>
        /// <param name="symbolName"></param>
        public virtual void InitWithResources(string swfPath, string symbolName)
        {
            // Builds the clip from a path and symbol name through the resource loader, with no
            // bundle step.
            InitWithObject(new MovieClip(swfPath, symbolName));
        }

        /// <summary>
        /// AssetBundleパスとリンケージ名で初期化
        /// </summary>
        /// <param name="swfPath"></param>
        /// <param name="symbolName"></param>
        public virtual void InitWithAssetBundle(string bundlePath, string swfPath, string symbolName)
        {
            Init();
            // This may load and register the bundle synchronously before building the clip.
            _selfObject = CreateMovieClipFromAssetBundle(bundlePath, swfPath, symbolName);

            // 初期幅保持
            _SetDefaultSize();
        }

        /// <summary>
        /// 初期サイズを保持
        /// </summary>
        protected void _SetDefaultSize()
        {
            if (_selfObject == null) return;
            // Only the first size after initialisation is kept, because this is called only from
            // the Init methods.
            _defaultSize = new Vector2(_selfObject.width, _selfObject.height);
        }

        /// <summary>
        /// 表示サイズ
        /// </summary>
        public void SetSize(int w, int h)
        {
            // Goes through the null-guarded property setters, so without a clip this does nothing.
            width = w;
            height = h;
        }

        /// <summary>
        /// 表示スケール
        /// </summary>
        public void SetScale(int x, int y)
        {
            // The parameters are ints, so only whole-number scales can be set here; use scaleX and
            // scaleY directly for values like 0.5.
            scaleX = x;
            scaleY = y;
        }

        /// <summary>
        /// AddChild
        /// </summary>
        /// <param name="parent"></param>
        public void AddChildTo(DisplayObjectContainer parent, float x = 0f, float y = 0f)
        {
            // The coroutine runs on QualaroUnity.instance, so the child is attached later rather
            // than inside this call.
            QualaroUnity.instance.StartCoroutine(_AddChildInternal(parent, x, y));
        }

        /// <summary>
        /// AddChildの内部処理
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        protected IEnumerator _AddChildInternal(DisplayObjectContainer parent, float x = 0f, float y = 0f)
        {
            // Waits one frame at a time until an Init method assigns the clip. If no clip is ever
            // assigned, the coroutine keeps waiting.
            while (_selfObject == null)
            {
                yield return null;
            }

            // Position is set before the clip is attached. With a null parent, the clip is only
            // positioned.
            _selfObject.x = x;
            _selfObject.y = y;
            if (parent != null)parent.addChild(_selfObject);

            yield return null;
        }

        /// <summary>
        /// 親ディスプレイオブジェクトから消去
        /// </summary>
        public void RemoveFromParent(bool cleanup = true)
        {
            if (_selfObject != null && _selfObject.parent != null)
            {
                _selfObject.parent.removeChild(_selfObject);
            }

            // Passing cleanup=false keeps the reference, so the same clip can be attached again
            // later.
            if (cleanup)
            {
                _selfObject = null;
            }
        }

        # endregion

        // ======================================== ::
        # region MovieClip Operation

        /// <summary>
        /// シンボル名でラベルの移動＆再生をする
        /// </summary>
        /// <param name="to"></param>
        public void GotoAndPlay(string to, string targetLabel = "", bool loop = false)
        {
            if (_selfObject == null) return;

            // With a target label, an end watch is set up. An existing watch is reused only when
            // both the destination label and the target label match; otherwise a new one is built.
            if (!string.IsNullOrEmpty(targetLabel))
            {
                if (_animationInfo == null)
                {
                    _animationInfo = new QUALARO_McAnimationInfo(_selfObject, targetLabel);
                }
                else if (!_animationInfo.toLabel.Equals(to) || !_animationInfo.targetLabel.Equals(targetLabel))
                {
                    _animationInfo = null;
                    _animationInfo = new QUALARO_McAnimationInfo(_selfObject, targetLabel);
                }

                // The destination and loop flag are stored so that OnUpdate can replay the same
                // call when looping.
                _animationInfo.toLabel = to;
                _animationInfo.loop = loop;
            }
            else
            {
                // With no target label, any watch is dropped, so this playback raises no end
                // event.
                _animationInfo = null;
            }

            _selfObject.gotoAndPlay(to);
        }

        /// <summary>
        /// シンボル名でラベルの移動＆停止をする
        /// </summary>
        /// <param name="to"></param>
        public void GotoAndStop(string to)
        {
            if (_selfObject == null) return;

            // The existing end watch is left in place.
            _selfObject.gotoAndStop(to);
        }

        public void Play(string targetLabel = "")
        {
            if (_selfObject == null) return;

            // Unlike GotoAndPlay, a new watch is always created here, even for an empty target
            // label. toLabel and loop are not set.
            _animationInfo = new QUALARO_McAnimationInfo(_selfObject, targetLabel);

            _selfObject.play();
        }

        public void Stop()
        {
            if (_selfObject == null) return;

            // The end watch is kept, so a later resume can still trigger the end event.
            _selfObject.stop();
        }
        # endregion

        // ======================================== ::
        #region Event Handler and Interface

        /// <summary>
        /// Update
        /// </summary>
        /// <param name="delta"></param>
        public virtual void OnUpdate(float delta)
        {
            //  Animaton制御（終了イベントの検知）
            //  ループするかしないか
            if (_animationInfo != null && _animationInfo.isEnd)
            {
                // The order is the subclass hook, then the delegate, then clearing or replaying
                // the watch. Both the hook and the delegate see the watch before it changes.
                _OnAnimationEnded(_animationInfo.targetLabel);

                if (_animationDelegate != null)
                {
                    _animationDelegate(this, _animationInfo.targetLabel);
                }

                //  ループしない時
                if (!_animationInfo.loop)
                {
                    _animationInfo = null;
                }
                else
                {
                    // Looping replays the same destination with the same target label, for example
                    // GotoAndPlay("walk","walk_end",true) again. Because both labels match, the
                    // existing watch object is reused.
                    GotoAndPlay(_animationInfo.toLabel, _animationInfo.targetLabel, _animationInfo.loop);
                }
            }
            else if (_selfObject != null)
            {
                // 停止検知
                if (_lastFramePlaying && !_selfObject.isPlaying)
                {
                    if (_animationDelegate != null) _animationDelegate(this, "animation_stop");
                }

                _lastFramePlaying = _selfObject.isPlaying;
            }
        }

        /// <summary>
        /// FixedUpdate
        /// </summary>
        /// <param name="delta"></param>
        public virtual void OnFixedUpdate(float delta)
        {
        }

        /// <summary>
        /// アニメーション終了時に呼ばれるイベント
        /// </summary>
        /// <param name="label"></param>
        protected virtual void _OnAnimationEnded(string label)
        {
        }

        # endregion
    }
}
