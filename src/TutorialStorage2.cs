/*
 * Runs the tutorial that teaches moving a piece from the respawn area into storage and then
 * playing it from storage onto the board. The constructor hides three inventory items, moves
 * storage far off-screen and subscribes to the storage-placement event. The base class drives
 * Step2 to Step6 through NextStep. Step2 gathers the sprite renderers that the dialog helpers
 * later raise above the dialog layer, so it must run before either dialog. The first placement
 * into storage moves the tutorial on, and the handler then unsubscribes. Step6 restores board
 * input and the hidden inventory items.
 */
using DG.Tweening;
using Sellevo.Core;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;


    public class TutorialStorage2 : TutorialGeneric
    {
        /// <summary>
        /// Filled in Step2's delayed callback; null until then, so ToggleElementsInRendererList
        /// must not run earlier.
        /// </summary>
        List<SpriteRenderer> m_respawnRenderers;
        List<SpriteRenderer> m_storageRenderers;
        TutorialArrow m_tutorialArrow;

        /// <summary>
        /// Becomes true only once the hand guide starts; decides whether a placement into storage
        /// jumps ahead or simply advances.
        /// </summary>
        bool m_allowPlacePieceToStorage;

        public TutorialStorage2(GameBoard gameboard, GameBoardRenderer gameboardRenderer, LogicProcessor logicProcessor) 
            : base("storage2", gameboard, gameboardRenderer, logicProcessor)
        {
            HideInventoryItem(CurrencyType.PgotJohn);
            HideInventoryItem(CurrencyType.PgotCrystal);
            HideInventoryItem(CurrencyType.PgotSaw);

            // Shifts storage 10000 units left to keep it out of view until the second dialog
            // closes, which shifts it back by the same amount.
            m_storage.transform.Translate(new Vector3(-10000, 0, 0));

            EventDispatcher.Instance.AddListener<PiecePlacedToStorageEvent>(OnPiecePlacedToStorageEvent, ListnerPriority.Low);
        }

        public override void Destroy()
        {
            base.Destroy();
            // Unsubscribes again in case no placement happened, so the dispatcher holds no handler
            // for a destroyed tutorial.
            ClearEventsSubscriptions();
        }

        void ClearEventsSubscriptions()
        {
            EventDispatcher.Instance.RemoveListener<PiecePlacedToStorageEvent>(OnPiecePlacedToStorageEvent, ListnerPriority.Low);
        }

        /// <summary>
        /// Handles only the first placement, because it unsubscribes at the end.
        /// </summary>
        void OnPiecePlacedToStorageEvent(PiecePlacedToStorageEvent e)
        {
            // A placement made before the hand guide began waits 1.5 s, then forces the step to 5,
            // destroys the hand, closes the top dialog and hides the arrow before advancing.
            if (!m_allowPlacePieceToStorage)
            {
                Sequence seq = DOTween.Sequence();
                seq.AppendInterval(1.5f);
                seq.AppendCallback(() =>
                {
                    m_step = 5;
                    m_tutorialHandController.HideHand();
                    m_tutorialHandController.Disable();
                    GameObject.Destroy(m_tutorialHandController.gameObject);

                    if (DialogsController.Instance.GetCountDialogs() > 0)
                    {
                        DialogsController.Instance.CloseLastDialog();
                    }
                    if (m_tutorialArrow != null)
                    {
                        m_tutorialArrow.Hide();
                    }

                    NextStep();
                }
                );
            }
            else
            {
                NextStep();
            }
            ClearEventsSubscriptions();
        }

        /// <summary>
        /// Shows a dialog while the respawn sprites sit above it on the dialog layer. On close it
        /// lowers them after 0.5 s but starts the second dialog at once, without waiting for that
        /// delay.
        /// </summary>
        void StartFirstBober()
        {
            List<string> pharagraphs = new List<string>()
            {
                Localizator.Instance.Get("tutorial.storage2.bober.1-1"),
            };

            UnityEngine.Events.UnityAction actionEnd = () =>
            {                
                Sequence seq = DOTween.Sequence();
                seq.AppendInterval(0.5f);
                seq.AppendCallback(() =>
                {
                    ToggleElementsInRendererList(m_respawnRenderers, false);                    
                });

                StartSecondBober();
            };

            ShowBober(pharagraphs, actionEnd, TextBoberEnum.Robin, Direction.Left, DialogState.EndHideAnimation);            
            ToggleElementsInRendererList(m_respawnRenderers, true);
        }

        void StartSecondBober()
        {            
            // Raises the storage sprites to the dialog layer before the dialog opens, so the
            // player sees storage highlighted above it.
            ToggleElementsInRendererList(m_storageRenderers, true);

            List<string> pharagraphs = new List<string>()
            {
                Localizator.Instance.Get("tutorial.storage2.bober.1-1"),
            };

            Transform target = m_storage.transform;
            Transform parent = GameObject.Find("CanvasUI").transform;
            UnityEngine.Events.UnityAction actionEnd = () =>
            {
                ToggleElementsInRendererList(m_storageRenderers, false);

                if (m_tutorialArrow != null)
                {
                    m_tutorialArrow.Hide();
                }

                // Undoes the 10000-unit shift from the constructor, so storage is only on-screen
                // and usable after this dialog ends.
                m_storage.transform.Translate(new Vector3(10000, 0, 0));
              
                StartHandFromRespawnToStorage();
            };

            ShowBober(pharagraphs, actionEnd, TextBoberEnum.Robin, Direction.Right, DialogState.EndHideAnimation);
            
            // The arrow appears 1.3 s after the dialog opens. It is placed 57 units below storage
            // and rotated 180 degrees so it points back at storage. Sorting order 101 puts it
            // above the sprites raised to order 100.
            Sequence seq = DOTween.Sequence();
            seq.AppendInterval(1.3f);
            seq.AppendCallback(() =>
            {
                m_tutorialArrow = TutorialArrow.CreateAndShow(Direction.Up, target, new Vector2(0, -57), parent);
                m_tutorialArrow.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 180));
                m_tutorialArrow.GetComponent<Canvas>().sortingOrder = 101;
            });
        }

        void StartHandFromRespawnToStorage()
        {
            // Set before input is enabled, so a placement from here on takes the plain NextStep
            // path in the event handler.
            m_allowPlacePieceToStorage = true;

            if (m_tutorialHandController != null)
            {
                m_tutorialHandController.Enable();
            }

            SetHandStartToRespawn();
            PointHandToStorage();            

            m_respawn.IsTouchEnabled = true;
            m_storage.IsTouchEnabled = true;
            
        }

        protected override void Step2()
        {
            AnalyticsStepStarted(10);

            // Board and respawn input stay off until the storage dialog finishes and
            // StartHandFromRespawnToStorage re-enables touch.
            m_gameboard.LockAllCells();
            m_respawn.IsTouchEnabled = false;

            Sequence seq = DOTween.Sequence();
            seq.AppendInterval(0.5f);

            seq.AppendCallback(() =>
            {
                // Collected 0.5 s after the step starts, inside the callback, so both lists exist
                // before StartSecondBober raises the storage sprites.
                m_respawnRenderers = m_respawn.GetComponentsInChildren<SpriteRenderer>().ToList();
                m_storageRenderers = m_storage.GetComponentsInChildren<SpriteRenderer>().ToList();

                StartSecondBober();
            });
        }        

        protected override void Step3()
        {
            AnalyticsStepStarted(20);

            m_tutorialHandController.HideHand();

            Sequence seq = DOTween.Sequence();
            seq.AppendInterval(0.2f);

            seq.AppendCallback(() =>
            {
                // Looks for free cells around (3,2), falls back to (3,3), and points the hand at
                // the first candidate where a crystal could make a match; if none qualifies,
                // nothing is highlighted.
                List<CellPoint> listEmptyPoints = m_logicProcessor.FindFreeCellsNearPoint(new CellPoint(3, 2), null);
                if (listEmptyPoints.Count == 0)
                {
                    // if top cell is alsow not free - select top next cell
                    listEmptyPoints = m_logicProcessor.FindFreeCellsNearPoint(new CellPoint(3, 3), null);
                }

                Sellevo.Core.Logger.Assert(listEmptyPoints.Count != 0, "TotorialStorage::Step3() - listEmptyPoints.count = 0");

                foreach (CellPoint pointFreeCell in listEmptyPoints)
                {
                    bool canAddAnySpCell = m_logicProcessor.IsCanMatchUsingCrystalAtPoint(pointFreeCell, null);
                    if (canAddAnySpCell)
                    {
                        if (m_tutorialHandController != null)
                        {
                            HighlightAndPointCell(pointFreeCell);
                        }
                        break;
                    }
                }
            });

            // Runs at once, before the 0.2 s callback, so storage cannot be tapped while the cell
            // is being chosen.
            m_storage.IsTouchEnabled = false;
        }

        protected override void Step4()
        {
            AnalyticsStepStarted(30);
            
            // Locks the board so the only thing to do is close the dialog, whose end action
            // advances to Step5.
            m_gameboard.LockAllCells();

            List<string> pharagraphs = new List<string>()
            {
                Localizator.Instance.Get("tutorial.storage2.bober.2-1"),
            };
            UnityEngine.Events.UnityAction actionEnd = () =>
            {
                NextStep();
            };

            ShowBober(pharagraphs, actionEnd, TextBoberEnum.Robin, Direction.Left, DialogState.EndHideAnimation);            
        }

        protected override void Step5()
        {
            AnalyticsStepStarted(40);

            // Selects the piece in storage for the player, so the hand shows a drag from storage
            // to the chosen cell.
            EventDispatcher.Instance.Raise<SelectPieceInRegionEvent>(new SelectPieceInRegionEvent()
            {
                Source = PieceDragSource.Storage
            });

            m_tutorialHandController.HideHand();

            m_respawn.IsTouchEnabled = false;
            m_storage.IsTouchEnabled = true;

            SetHandStartToStorge();

            // Uses the same cell search as Step3, but calls HighlightAndPointCell without checking
            // the hand controller, so the hand must still exist here.
            List<CellPoint> listEmptyPoints = m_logicProcessor.FindFreeCellsNearPoint(new CellPoint(3, 2), null);
            if (listEmptyPoints.Count == 0)
            {
                // if top cell is alsow not free - select top next cell
                listEmptyPoints = m_logicProcessor.FindFreeCellsNearPoint(new CellPoint(3, 3), null);
            }

            Sellevo.Core.Logger.Assert(listEmptyPoints.Count != 0, "TotorialStorage::Step3() - listEmptyPoints.count = 0");

            foreach (CellPoint pointFreeCell in listEmptyPoints)
            {
                bool canAddAnySpCell = m_logicProcessor.IsCanMatchUsingCrystalAtPoint(pointFreeCell, null);
                if (canAddAnySpCell)
                {
                    HighlightAndPointCell(pointFreeCell);
                    break;
                }
            }
        }

        protected override void Step6()
        {
            AnalyticsStepStarted(50);
            
            m_respawn.IsTouchEnabled = true;
            m_gameboard.UnlockAllCells();

            if (m_tutorialHandController != null)
            {
                m_tutorialHandController.Disable();
            }

            // Marks the tutorial finished and brings back the three inventory items hidden in the
            // constructor.
            IsWorks = false;
            ShowInventoryItem(CurrencyType.PgotJohn);
            ShowInventoryItem(CurrencyType.PgotCrystal);
            ShowInventoryItem(CurrencyType.PgotSaw);
        }

        /// <summary>
        /// true puts every renderer on the "Dialogs" layer at order 100; false returns it to
        /// "Default" at order 0. A null list throws.
        /// </summary>
        void ToggleElementsInRendererList(List<SpriteRenderer> list, bool tuggle)
        {
            string layerName = tuggle ? "Dialogs" : "Default";
            int layerOrder = tuggle ? 100 : 0;

            list.ForEach(x=>x.sortingLayerName=layerName);
            list.ForEach(x=>x.sortingOrder=layerOrder);
        }
    }
