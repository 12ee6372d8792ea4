/*
 * Maintenance/update prompt: Open instantiates the prefab and shows it, and any tap sends the
 * player to the store page after the base tap handling has run.
 */
using App.Common.Global;
using Qualaro.Unity.Display.Window;
using UnityEngine;
using Qualaro.Unity.Utils;
using Qualaro.Unity.Base;

namespace App.Common.Dialog
{
    public class UpdateDialog : QUALARO_Dialog
    {
        public UpdateDialog()
        {

        }

        public static GameObject Open( QUALARO_Window.WindowDelegate callback = null)
        {
            //ポップアップを生成する
            GameObject go = QUALARO_Resourcse.InstantiateObject("Prefabs/Common/UpdateMainte3", QUALARO_Window.windowParent);
            UpdateDialog updateDialog = go.GetComponent<UpdateDialog>();
            updateDialog.windowDelegate = callback;
            
            updateDialog.ShowDefault();

            return go;
        }
        
        /// <summary>
        /// Every tap target opens the store URL, including ones the base class handles, after touch
        /// is disabled for 0.5 seconds.
        /// </summary>
        override public void OnTap(GameObject target)
        {
            AppTouch.instance.DisabledTouch(0.5f);
            base.OnTap(target);
            Application.OpenURL(URL.StoreUrl);
        }
    }

}
