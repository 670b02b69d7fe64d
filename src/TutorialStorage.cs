/*
 * Runs the storage tutorial in a short or a full form. The short form sets m_step to 2 and
 * advances at once. The full form parks the counter and listens at low priority for a piece being
 * released, drag-dropped or placed into storage. A release or qualifying drop restarts at Step1
 * through StartFullTutorialFlow. A placement into storage resets to step 2 and advances; both
 * paths first remove the listeners. Step1 and Step3 raise storage sprites onto the Dialogs layer
 * while a ShowBober dialog and arrow are shown, and call NextStep when the dialog closes. Step4
 * then unlocks the board.
 */
#region using

using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening;
using Sellevo;
using Config;

#endregion

public class TutorialStorage : TutorialGeneric
{
    private TutorialArrow m_tutorialArrow;

    public TutorialStorage(bool shortVersion,GameBoard gameboard,
                           GameBoardRenderer gameboardRenderer,
                            LogicProcessor logicProcessor)
        : base("storage", gameboard, gameboardRenderer, logicProcessor)
    {
        // Stores state 1 under TutorialStorageState on every construction, whichever version runs.
        UserManager.Instance.SetValue<int>("TutorialStorageState", 1);

        if (shortVersion)
        {
            m_step = 2;
            NextStep();
        }
        else
        {
            EventDispatcher.Instance.AddListener<PieceReleaseEvent>(OnPieceReleaseEvent, ListnerPriority.Low);
            EventDispatcher.Instance.AddListener<PieceDragDropEvent>(OnPieceDragDropEvent, ListnerPriority.Low);
            EventDispatcher.Instance.AddListener<PiecePlacedToStorageEvent>(OnPiecePlacedToStorageEvent, ListnerPriority.Low);

            // m_step stays at 100 until a listener resets it to 0 or 2.
            m_step = 100;
        }
    }

    public void StartFullTutorialFlow()
    {
        // Listeners are removed first so the flow restarts once; otherwise a later release or drop
        // would restart it again.
        ClearAllEventsSubscriptions();
        m_step = 0;
        NextStep();
    }

    public override void Destroy()
    {
        base.Destroy();
        ClearAllEventsSubscriptions();
    }
    void ClearAllEventsSubscriptions()
    {
        EventDispatcher.Instance.RemoveListener<PieceSelectedEvent>(OnPieceSelectedEvent, ListnerPriority.Low);
        EventDispatcher.Instance.RemoveListener<PieceReleaseEvent>(OnPieceReleaseEvent, ListnerPriority.Low);
        EventDispatcher.Instance.RemoveListener<PieceDragDropEvent>(OnPieceDragDropEvent, ListnerPriority.Low);
        EventDispatcher.Instance.RemoveListener<PiecePlacedToStorageEvent>(OnPiecePlacedToStorageEvent, ListnerPriority.Low);
    }

    #region callbacks
    void OnPieceDragDropEvent(PieceDragDropEvent e)
    {
        // Drops of saw or helicopter pieces are ignored and leave the listeners in place.
        if (e.Piece.CurrentType == PieceType.Saw || e.Piece.CurrentType == PieceType.Helicopter)
        {
            return;
        }

        this.StartFullTutorialFlow();
    }
    void OnPieceReleaseEvent(PieceReleaseEvent e)
    {
        StartFullTutorialFlow();
    }

    void OnPieceSelectedEvent(PieceSelectedEvent e)
    {
        EventDispatcher.Instance.RemoveListener<PieceSelectedEvent>(OnPieceSelectedEvent, ListnerPriority.Low);
        this.NextStep();
    }

    void OnPiecePlacedToStorageEvent(PiecePlacedToStorageEvent e)
    {
        Sellevo.Core.Logger.Log("OnPiecePlacedToStorageEvent");
        // Resetting to step 2 before NextStep uses the same entry point as the short version in
        // the constructor.
        ClearAllEventsSubscriptions();
        m_step = 2;
        NextStep();
    }
    #endregion

    protected override void Step1()
    {
        AnalyticsStepStarted(10);
        m_gameboard.LockAllCells();
        m_respawn.IsTouchEnabled = false;
        m_storage.IsTouchEnabled = false;

        if (this.m_helipad != null)
        {
            m_helipad.gameObject.SetActive(false);
        }
        List<string> texts =
            new List<string>()
            {
                Localizator.Instance.Get("tutorial.storage.bober.1-1")
            };

        Transform trans = m_storage.transform;
        Transform parent = GameObject.Find("CanvasUI").transform;
        
        // Takes the first child SpriteRenderer on an object named Sprite; First throws if there is
        // none. Its layer and order are saved so onClose can put them back after it is raised to
        // Dialogs at order 22.
        var spr = m_storage.gameObject.GetComponentsInChildren<SpriteRenderer>().First(e => e.gameObject.name == "Sprite").gameObject;
		var sprRndr = spr.GetComponent<SpriteRenderer>();
		var layerBuf = sprRndr.sortingLayerName;
		var orderBuf = sprRndr.sortingOrder;
		sprRndr.sortingLayerName = "Dialogs";
		sprRndr.sortingOrder = 22;
			
        // closed is shared by onClose and the arrow callback. Closing before the 2.3 s delay ends
        // prevents the arrow; closing after it hides the arrow.
        bool closed = false;
        var onClose = new UnityEngine.Events.UnityAction(() =>
        {
            m_respawn.IsTouchEnabled = true;
            m_storage.IsTouchEnabled = true;
           
            
            DOTween.Sequence().AppendInterval(1f).AppendCallback(() =>
            {
				sprRndr.sortingLayerName = layerBuf;
				sprRndr.sortingOrder = orderBuf;
				
				
                closed = true;
                if (m_tutorialArrow != null)
                    m_tutorialArrow.Hide();
                this.NextStep();
            });
            
        });


        m_storage.HideArrow();

        DOTween.Sequence()
           .AppendCallback(() =>
           {
               ShowBober(texts, onClose, TextBoberEnum.Robin, Direction.Right, DialogState.EndHideAnimation);
               // The storage-placement listener is added here, so in the full flow the jump to
               // step 2 plus NextStep happens only after a piece is put in storage.
               EventDispatcher.Instance.AddListener<PiecePlacedToStorageEvent>(OnPiecePlacedToStorageEvent, ListnerPriority.Low);
           })
           .AppendInterval(2.3f)
           .AppendCallback(() =>
           {
               if (closed)
                   return;
               this.m_tutorialArrow = TutorialArrow.CreateAndShow(Direction.Up, trans,
                   new Vector2(0, -57), parent);
				m_tutorialArrow.transform.rotation = Quaternion.Euler(new Vector3(0,0,180));
               m_tutorialArrow.GetComponent<Canvas>().sortingOrder = 101;
           });
    }

    protected override void Step2()
    {
        AnalyticsStepStarted(10);
        m_tutorialHandController.Enable();
        // Points the hand from the respawn to the storage. The board is still locked from Step1,
        // while respawn and storage touch were turned back on in Step1's onClose.
        SetHandStartToRespawn();
        PointHandToStorage();
    }

    protected override void Step3()
    {
        AnalyticsStepStarted(30);
        // sortingsBack and backLayer are captured before the delayed callback moves the storage
        // children to the Dialogs layer at order 22. onClose sets each child back to backLayer.
        List<int> sortingsBack = new List<int>();
        string backLayer = m_storage.GetComponentInChildren<SpriteRenderer>().sortingLayerName;

        m_gameboard.LockAllCells();
        m_tutorialHandController.Disable();
        m_respawn.IsTouchEnabled = false;
        m_storage.IsTouchEnabled = false;

        if (this.m_helipad != null)
        {
            // The helipad hidden in Step1 is shown again, when one exists.
            m_helipad.gameObject.SetActive(true);
        }

        List<string> texts =
            new List<string>()
            {
                Localizator.Instance.Get("tutorial.storage.bober.2-1"),
                Localizator.Instance.Get("tutorial.storage.bober.2-2")
            };

        bool closed = false;
        var onClose = new UnityEngine.Events.UnityAction(() =>
        {
            DOTween.Sequence().AppendInterval(1f).AppendCallback(() =>
            {
                closed = true;
                if (m_tutorialArrow != null)
                    m_tutorialArrow.Hide();
                int i = 0;
                foreach (Transform e in m_storage.transform)
                {
                    SpriteRenderer sr = e.GetComponent<SpriteRenderer>();
                    sr.sortingLayerName = backLayer;
                    sortingsBack.Add(sr.sortingOrder);
                    sr.sortingOrder = sortingsBack[i];
                    ++i;
                }
                this.NextStep();
            });
        });

        DOTween.Sequence()
           .AppendInterval(0.5f)
           .AppendCallback(() =>
           {
               ShowBober(texts, onClose, TextBoberEnum.Robin, Direction.Right, DialogState.EndHideAnimation);
           })
           .AppendInterval(2.3f)
           .AppendCallback(() =>
           {
               foreach (Transform e in m_storage.transform)
               {
                   Sellevo.Core.Logger.Log("child " + e.name);
                   SpriteRenderer sr = e.GetComponent<SpriteRenderer>();
                   sr.sortingLayerName = "Dialogs";
                   sortingsBack.Add(sr.sortingOrder);
                   sr.sortingOrder = 22;
               }
           })
           .OnComplete(() =>
           {
               if (closed)
                   return;
               // OnComplete runs after the 2.3 s interval, so the arrow is skipped if the dialog
               // has already closed. Here the arrow is parented under the storage's own parent
               // rather than CanvasUI.
               this.m_tutorialArrow = TutorialArrow.CreateAndShow(Direction.Up, m_storage.transform,
                   new Vector2(0, -57), m_storage.transform.parent);
			   m_tutorialArrow.transform.rotation = Quaternion.Euler(new Vector3(0,0,180));
               m_tutorialArrow.GetComponent<Canvas>().sortingOrder = 101;
           });
    }

    protected override void Step4()
    {
        AnalyticsStepStarted(40);
        m_gameboard.UnlockAllCells();
        m_respawn.IsTouchEnabled = true;
        m_storage.IsTouchEnabled = true;
        // After unlocking, asks the board to process whatever is now on the field.
        m_gameboard.CheckAndProcessSituationOnField();
    }
}
