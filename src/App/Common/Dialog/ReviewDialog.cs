/*
 * Rating dialog in which the player lights one to five stars and then submits a review or
 * declines. Star taps recolour the star sprites and keep the review button disabled while every
 * star is off. Submitting sends WriteReview(0), and on success counts the lit stars. After one
 * second a rating above 3 opens the store page and the reward dialog, while a lower one opens
 * PlsRevDialog; either way this dialog then closes. "NoFuture" sends WriteReview(1) and closes on
 * success, and "NotNow" just closes.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using App.Model.Utils;
using PandoraUtil.CsvToPandoras;
using App.Common.Global;
using Qualaro.Unity.Display.Window;
using App.Common.Display.Controls;
using App.Common.Display.Character;
using Qualaro.Unity.Sound;
using Qualaro.Unity.Base;
using Qualaro.Unity.Utils;
using Qualaro.Unity.Net;
using static App.Common.Global.API;
using App.Common.Data;

namespace App.Common.Dialog
{
    public class ReviewDialog : QUALARO_Dialog
    {
        [SerializeField] private UISprite[] _stars;
        [SerializeField] private UniSwfButton _btnReview;
        UIEventTrigger _notNow;
        UIEventTrigger _NoFuture;
        bool _plsRev = false;
        /// <summary>
        /// Number of stars left off by the last star tap; the Star1 branch also reads it to spot
        /// the "only star 1 lit" state (4 off out of five).
        /// </summary>
        int _count = 0;
        public ReviewDialog()
        {

        }
        /// <summary>
        /// Called by Open right after ShowDefault, so the review button starts disabled until a
        /// star is lit.
        /// </summary>
        public void SetUp()
        {
            _btnReview.Disabled(true);
        }
        /// <summary>
        /// Dispatches on the tapped object's name, so the prefab's children must be named exactly
        /// as the cases below.
        /// </summary>
        public override void OnTap(GameObject target)
        {
            // Touch input is disabled for 0.5 seconds on every tap, whichever object was hit.
            AppTouch.instance.DisabledTouch(0.5f);

            // Only the star cases use the sprite; for other targets it may be null and is never
            // read.
            UISprite sprite = target.GetComponent<UISprite>();

            switch (target.name)
            {
                case "Star1":
                case "Star2":
                case "Star3":
                case "Star4":
                case "Star5":
                    // The star number comes from the object name, e.g. "Star3" becomes "3" and
                    // then 3.
                    string starText = target.name.Replace("Star", string.Empty);
                    int starNumber = Int32.Parse(starText);

                    bool turnedOff = false;
                    // Tapping star 1 while it is the only lit star (four of five off) toggles it
                    // off and disables review, instead of relighting it through the loop below.
                    if (starNumber == 1)
                    {
                        if (_count == 4 && sprite.spriteName == "10_review_star_on")
                        {
                            sprite.spriteName = "10_review_star_off";
                            turnedOff = true;
                            _btnReview.Disabled(true);
                        }
                    }
                    if (turnedOff)
                    {
                        // Leaves _count at 4 although all stars are now off; a second tap on star
                        // 1 fails the sprite check and relights it through the normal path.
                        return;
                    }

                    // Recomputes which stars are lit: every star up to the tapped one is on, the
                    // rest off, and _count counts the off ones. Tapping Star3 of five lights stars
                    // 0 to 2, leaves 3 and 4 off, and gives _count = 2.
                    _count = 0;
                    for (int i = 0; i < _stars.Length; i++)
                    {
                        if (starNumber - 1 >= i)
                        {
                            _stars[i].spriteName = "10_review_star_on";
                        }
                        else
                        {
                            _stars[i].spriteName = "10_review_star_off";
                        }

                        if (_stars[i].spriteName == "10_review_star_off")
                        {
                            _count++;
                        }
                    }

                    // Review stays disabled only when no star is lit.
                    if (_count == _stars.Length)
                    {
                        _btnReview.Disabled(true);
                    }
                    else
                    {
                        _btnReview.Disabled(false);
                    }

                    break;
                case "Review":
                    // On failure nothing happens and the dialog stays open.
                    API.WriteReview(0, (API.Result result, QUALARO_NetConnection connection) =>
                    {
                        if (result == API.Result.SUCCESS)
                        {
                            int star = 0;

                            // Counts lit stars by looking for "on" in the sprite name;
                            // "10_review_star_off" does not contain it, so only lit stars are
                            // counted.
                            for (int i = 0; i < _stars.Length; i++)
                            {
                                if (_stars[i].spriteName.IndexOf("on") != -1)
                                {
                                    star++;
                                }
                            }
                            StartCoroutine(SetDialog(star));
                        }
                    });

                    break;

                case "NotNow":
                    CloseDefault();

                    break;
                case "NoFuture":
                    API.WriteReview(1, (API.Result result, QUALARO_NetConnection connection) =>
                    {
                        if (result == API.Result.SUCCESS)
                        {
                            CloseDefault();
                        }
                    });

                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Runs one second after a successful submit; in both branches it hands the caller's window
        /// delegate on and closes this dialog in the same frame.
        /// </summary>
        IEnumerator SetDialog(int star)
        {
            yield return new WaitForSeconds(1.0f);

            // Ratings 4 and 5 open the store page and show the reward dialog with the caller's
            // delegate; 1 to 3 ask via PlsRevDialog first.
            if (star > 3)
            {
                Application.OpenURL(URL.StoreUrl);
                _OpenDialog(this.windowDelegate);
            }
            else
            {
                // The delegate is copied into a local because windowDelegate is set to null below,
                // before PlsRevDialog closes and this lambda runs.
                QUALARO_Window.WindowDelegate callBack = this.windowDelegate;
                PlsRevDialog.Show((type, window) =>
                {
                    if (type == EVT_CLOSED)
                    {
                        QUALARO_Dialog dialog = window as QUALARO_Dialog;
                        if (dialog.isLastTapOk)
                        {
                            // The reward is shown only when the player tapped OK in PlsRevDialog;
                            // otherwise the caller's delegate, if one was given, is called directly.
                            _OpenDialog(callBack);
                        }
                        else if (callBack != null)
                        {
                            callBack(type, window);
                        }
                    }
                }); 
                
            }

            // Cleared before closing, so the delegate now belongs only to the follow-up dialog and
            // is not left on this one.
            this.windowDelegate = null;
            CloseDefault();

            yield return null;
        }

        /// <summary>
        /// Builds the thank-you text from the review master's title and shows the reward for the
        /// master's item group, using its kind id as the item and its count as the quantity.
        /// </summary>
        void _OpenDialog(QUALARO_Window.WindowDelegate callBack)
        {
            ReviewMaster master = AppData.otherData.GetReveiwMaster();
            string body = "レビューへのお礼として\n" + master.title + "を\nポストへお送りしました。";
            string title = "ありがとうございます！";

            ItemGroupMaster groupMaster = AppData.itemData.GetGroupMasterByIdAndNum(master.itemGroupId, 1);

            ReviewRewardDialog.Show(title, body, groupMaster.kindId, groupMaster.count, callBack);
        }
        /// <summary>
        /// The tm parameter is not used.
        /// </summary>
        public static GameObject Open(QUALARO_Window.WindowDelegate callback = null, Transform tm = null)
        {
            GameObject go = QUALARO_Resourcse.InstantiateObject("Prefabs/Dialog/RevDialog", QUALARO_Window.windowParent);
            ReviewDialog reviewDialog = go.GetComponent<ReviewDialog>();
            reviewDialog.windowDelegate = callback;
            reviewDialog.ShowDefault();
            reviewDialog.SetUp();
            return go;
        }
    }
}
