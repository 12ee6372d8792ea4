/*
 * During tutorial stages STAGE01 to STAGE03, the combo telop is not shown. Instead, a coroutine on
 * the manager invokes the callback one frame later, so callers waiting on completion still
 * continue. Outside those stages, the base display runs.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;
using App.Common.Tutorial;

namespace App.Puzzle.Main
{
    public class PuzzleTutorialEffectPresenter : PuzzleEffectPresenter
    {    

        public override void ShowComboTelop(int combo, Action callback = null)
        {
            if (TutorialManager.IsExecuting(TutorialManager.Sequence.STAGE01) ||
           TutorialManager.IsExecuting(TutorialManager.Sequence.STAGE02) ||
           TutorialManager.IsExecuting(TutorialManager.Sequence.STAGE03))
            {
                // With no callback there is nothing to resume, so no coroutine is started.
                if (null != callback)
                {
                    _manager.StartCoroutine(_ShowComboTelopTutorial(callback));
                }
            }
            else
            {
                base.ShowComboTelop(combo, callback);
            }
        }

        private IEnumerator _ShowComboTelopTutorial(Action callback)
        {
            // Waiting one frame keeps the callback from running inside the caller's own call.
            yield return null;
            callback.Invoke();
            yield return null;
        }
    }
}
