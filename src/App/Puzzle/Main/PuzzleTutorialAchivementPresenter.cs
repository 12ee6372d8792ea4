/*
 * Tutorial variant of the achievement presenter that gates its base behaviour while tutorial
 * sequences run. The puzzle-limit handler is skipped whenever a tutorial is executing. During
 * STAGE02, a skill runs only at step 12 for MainSkillGage, which also hides the hints, closes the
 * window and releases the step wait. During STAGE01 to STAGE03, the detail dialog is suppressed.
 */
using UnityEngine;
using Qualaro.AppModule;
using App.Common.Data;
using App.Common.Defines;
using App.Common;
using App.Common.Tutorial;

namespace App.Puzzle.Main
{
    public class PuzzleTutorialAchivementPresenter : PuzzleAchivementPresenter
    {
        protected override void _OnPuzzleLimit()
        {
            if (!TutorialManager.IsNotExecuting())
            {
                return;
            }
            base._OnPuzzleLimit();
        }

        protected override void _ExecuteSkill(string objectName)
        { 
            if (TutorialManager.IsExecuting(TutorialManager.Sequence.STAGE02))
            {
                // Any other step or object during STAGE02 is ignored, with no call to base.
                if (TutorialManager.currentSequenceNum == 12 &&
                    objectName.Equals("MainSkillGage"))
                {
                    TutorialManager.HideHintAll();
                    TutorialManager.CloseWindow();
                    TutorialManager.tutorialStepWaitFlag = false;
                    base._ExecuteSkill(objectName);
                }
            }
            else
            {
                base._ExecuteSkill(objectName);
            }
        }

        protected override void _ShowDetailDialog(string objectName)
        {
            if (TutorialManager.IsExecuting(TutorialManager.Sequence.STAGE01) || 
                TutorialManager.IsExecuting(TutorialManager.Sequence.STAGE02) || 
                TutorialManager.IsExecuting(TutorialManager.Sequence.STAGE03))
            {
                return;
            }
            base._ShowDetailDialog(objectName);
        }

    }
}
