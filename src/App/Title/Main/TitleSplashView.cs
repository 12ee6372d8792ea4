/*
 * Shows the opening splash images and a skip control for the title scene. Init hides the second
 * splash, finds the skip object, loads both splash textures and reports itself set up. The scene
 * drives the sequence from outside through the fade and toggle methods. It also reads IsSkip,
 * which a tap on Skip sets.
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
    public class TitleSplashView : QUALARO_SceneView
    {
        [SerializeField]
        private UISprite _backSheet = null;
        [SerializeField]
        private UITexture _splashDT = null;
        [SerializeField]
        private UITexture _splashMM = null;
        [SerializeField]
        private GameObject _skip = null;

        private bool _toSkip = false;
        private UITexture _spTexture1 = null;
        private UITexture _spTexture2 = null;
        /// <summary>
        /// True once Skip has been tapped. The setter lets the scene reset or force the flag.
        /// </summary>
        public bool IsSkip
        {
            get { return _toSkip; }
            set { _toSkip = value; }
        }
        public override void Init(QUALARO_Scene scene)
        {
            base.Init(scene);
            // The second splash starts hidden and appears only through SetSplashMM or
            // StartCrossDissolve.
            _splashMM.gameObject.SetActive(false);
            _skip = transform.Find("Skip").gameObject;
            InitTexture();
            _scene.OnSetupedSceneView(this);
        }
        public void InitTexture()
        {
            _spTexture1 = transform.Find("SplashDT").GetComponent<UITexture>();
            // Each texture is loaded by path from Resources and then sized to its image with
            // MakePixelPerfect.
            _spTexture1.mainTexture = Resources.Load("Textures/Title/Splash_dalrenix") as Texture;
            _spTexture1.MakePixelPerfect();
            _spTexture2 = transform.Find("SplashMM").GetComponent<UITexture>();
            _spTexture2.mainTexture = Resources.Load("Textures/Title/Splash_talbelia") as Texture;
            _spTexture2.MakePixelPerfect();
        }
        protected override void OnDestroy()
        {
            Destroy(_spTexture1);
            Destroy(_spTexture2);
            _spTexture1 = null;
            _spTexture2 = null;
            base.OnDestroy();
        }

        public override void OnTap(GameObject gameObject)
        {
            AppTouch.instance.DisabledTouch();
            switch (gameObject.name)
            {
                case "Skip":
                    // The skip object is hidden so it cannot take a second tap.
                    _skip.SetActive(false);
					_toSkip = true;
                    break;

            }
        }
        public void StartCrossDissolve(float duration)
        {
            // Activates the second splash at alpha 0. Over the same duration it fades the first
            // splash to 0 and the second to 1, so their alphas swap.
            SetSplashMM(true);
            UITexture texture = _splashMM.GetComponent<UITexture>();
            texture.alpha = 0;
            TweenAlpha.Begin(_splashDT.gameObject, duration, 0, 0);
            TweenAlpha.Begin(_splashMM.gameObject, duration, 1, 0);
        }
        public void StartSplashMM(float duration)
        {
            // Fades the second splash out to alpha 0 over duration.
            TweenAlpha.Begin(_splashMM.gameObject, duration, 0, 0);
        }
        public void SetSplashDT(bool isDT)
        {
            _splashDT.gameObject.SetActive(isDT);
        }
        public void SetSplashMM(bool isMM)
        {
            _splashMM.gameObject.SetActive(isMM);
        }
        public void StartBackSheetFade(float duration)
        {
            // Fades the backing sheet out to alpha 0 over duration.
            TweenAlpha.Begin(_backSheet.gameObject, duration, 0, 0);
        }
        public void DestroyTexture()
        {
            // Destroys both splash objects and nulls their fields, so the fade and toggle methods
            // must not be called after this.
            Destroy(_splashDT.gameObject);
            Destroy(_splashMM.gameObject);
            _splashDT = null;
            _splashMM = null;
        }
    }
}
