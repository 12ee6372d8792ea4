/*
 * Drives the title screen. Init fills the version label, finds the start, help and takeover
 * buttons under Panel, loads the background, and then reports to the scene that the view is set
 * up. Taps disable touch, then either start login, open the takeover view or open the help page in
 * a web view. PlayTitle shows the view and plays the title clip with its music and voice.
 */
namespace App.Title.Main
{
    using UnityEngine;
    using Qualaro;
    using Qualaro.Unity.Base;
    using Qualaro.Unity.Display;
    using Qualaro.Unity.Display.Window;
    using Qualaro.Unity.Utils;
    using App.Common.Display;
    using App.Common.Factory;
    using App.Common.Global;
    using App.Common.Utils;

    /// <summary>
    /// タイトル画面.
    /// </summary>
    public class TitleMainView : QUALARO_SceneView
    {

        [SerializeField]
        private QUALARO_MovieClipBehaviour _uniTitle = null;
        [SerializeField]
        private UILabel _lblVersion = null;

        private GameObject _uniStartBtn = null;
        private GameObject _uniHelpBtn = null;
        private GameObject _uniTakeoverBtn = null;
        private UITexture _bgTexture = null;

        public override void Init(QUALARO_Scene scene)
        {
            base.Init(scene);

            // The label's own text serves as the format string, so it must hold a {0} placeholder
            // for the bundle version code.
            _lblVersion.text = string.Format(_lblVersion.text, AppSettings.bundleVersionCode);

            _uniStartBtn = transform.Find("Panel").Find("BtnStart").gameObject;
            _uniHelpBtn = transform.Find("Panel").Find("BtnHelp").gameObject;
            _uniTakeoverBtn = transform.Find("Panel").Find("BtnTakeOver").gameObject;
            InitTexture();
            // Reported last, after the buttons and background are ready.
            _scene.OnSetupedSceneView(this);
        }
        public void InitTexture()
        {
            _bgTexture = transform.Find("BG").GetComponent<UITexture>();
            _bgTexture.mainTexture = Resources.Load("Textures/Title/01_bg") as Texture;
            _bgTexture.MakePixelPerfect();
        }
        protected override void OnDestroy()
        {
            // Destroys the background's UITexture component and clears the field before the base
            // teardown.
            Destroy(_bgTexture);
            _bgTexture = null;
            base.OnDestroy();
        }

        public override void OnTap(GameObject gameObject)
        {
            AppTouch.instance.DisabledTouch();
            switch (gameObject.name)
            {
                case "BtnStart":
                    // Start turns off the button colliders before login, so further taps cannot
                    // reach them.
                    PlayBtnActive(false);
                    GetScene<TitleScene>().Login();
                    break;
                case "BtnTakeOver":
                    TakeOverView.Open();
                    break;
                case "BtnHelp":
                   PluginManager.ShowWebView(URL.HELP_URL);
                    break;
                
            }
        }

        #region MovieClip
        /// <summary>
        /// アニメを再生.
        /// </summary>
        public void PlayTitle()
        {
            gameObject.SetActive(true);
            _uniTitle.movieClip.gotoAndPlay("Display");
			AppSound.PlayBGM (AppSound.BGMType.Title);
			AppSound.PlayVoiceForTitle ();
        }
		/// <summary>
		/// ボタンの情報を渡す
		/// </summary>
		/// <param name="flg">フラグをきる</param>
		public void PlayBtnActive(bool flg)
		{
			// The buttons are found in Init, so this does nothing before Init has run. Only the
			// start button is checked, because all three are set together.
			if(_uniStartBtn != null)
			{
                _uniStartBtn.GetComponent<Collider2D>().enabled = flg;
                _uniHelpBtn.GetComponent<Collider2D>().enabled = flg;
                _uniTakeoverBtn.GetComponent<Collider2D>().enabled = flg;
			}
		}

        #endregion // MovieClip


    }
}
