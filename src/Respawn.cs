/*
 * Runs the respawn slot that hands the player each next piece, taking it from a queue of sequence
 * entries built once per stage attempt and padded with random pieces. Dispatcher events drive it:
 * an update event first reorders boosters at the front of the queue, then pops the next entry and
 * hands its soul to the souls dictionary. If that piece is a booster, it is flown into its
 * inventory slot and the spawn repeats. A levitation event shows a given piece at a board point
 * until a tap places it or SetPiece ends it. PreserveQueue pushes the current piece and its soul
 * back to the front so replacing it loses nothing.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DG.Tweening;
using Automator;
using UnityEngine;
using UnityEngine.Events;
using Logger = Sellevo.Core.Logger;

public class Respawn : RegionForPiece
{
    public const float BOOSTER_SPAWN_TIME = 2.0f;

    /// <summary>
    /// Queue of upcoming pieces, where index 0 is the next one spawned. SpawnNewPiece removes from
    /// the front, PreserveQueue inserts at the front, and OnRespawnSetSpawnSequence fills or
    /// replaces it.
    /// </summary>
    [SerializeField] private List<SequenceEntry> m_sequence = new List<SequenceEntry>();

    /// <summary>
    /// Found in Start; supplies custom weights, sequence parsing and the random pieces used to pad
    /// the queue.
    /// </summary>
    private RandomPiece m_randomPiece;
    /// <summary>
    /// Its Enabled flag gates Update, OnTouchEnded and OnForcePlaceFlyingPiece; StartPosition is
    /// where EndLevitatation returns the respawn.
    /// </summary>
    private LevitationDef m_levitationDef;
    private SpriteRenderer m_spriteRenderer;
    /// <summary>
    /// Object the respawn follows every frame while levitating; its grandparent carries the
    /// Animator that AnimateLevitation and StopLevitation trigger.
    /// </summary>
    [SerializeField] private GameObject m_followOnLevitation;
    /// <summary>
    /// Every InventoryItem under this object's parent, searched by type when a booster has to be
    /// moved into its slot.
    /// </summary>
    private List<InventoryItem> m_inventoryItems;
    /// <summary>
    /// True while a booster flies to its inventory slot; OnInputToggledEvent keeps input off until
    /// spawnAnimationEnded clears it.
    /// </summary>
    private bool m_isBoosterDropInProgress;
    /// <summary>
    /// Respawn position when levitation began, used by Update to keep the collider at that spot.
    /// </summary>
    private Vector3 m_colliderPosOnLevitationStart;
    /// <summary>
    /// Type of the last spawned piece; SpawnNewPiece rerolls a booster that would repeat it.
    /// </summary>
    private PieceType m_prevPieceType = PieceType.None;
    /// <summary>
    /// Looked up lazily on the first CheckCellsKiller call that gets past its early returns.
    /// </summary>
    private Mission m_movesLimitMission;

    /// <summary>
    /// Caches components and subscribes the six event handlers that OnDestroy removes; m_dragSource
    /// tags drops from this region as coming from the respawn.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        m_randomPiece = FindObjectOfType<RandomPiece>();
        m_dragSource = PieceDragSource.Respawn;
        m_spriteRenderer = GetComponent<SpriteRenderer>();
        // Requires a parent object; the inventory slots are found among the parent's children.
        m_inventoryItems = transform.parent.gameObject.GetComponentsInChildren<InventoryItem>().ToList();
        EventDispatcher.Instance.AddListener<UpdateRespawnPieceEvent>(OnUpdateRespawnPieceEvent);
        EventDispatcher.Instance.AddListener<RespawnSetSpawnSequence>(OnRespawnSetSpawnSequence);
        EventDispatcher.Instance.AddListener<RespawnSetNoneEvent>(OnRespawnSetNone);
        EventDispatcher.Instance.AddListener<ForcePlaceFlyingPiece>(OnForcePlaceFlyingPiece);
        EventDispatcher.Instance.AddListener<LevitatePieceEvent>(OnLevitatePieceEvent);
        EventDispatcher.Instance.AddListener<InputToggledEvent>(OnInputToggledEvent);
    }

    /// <summary>
    /// Unsubscribes each handler added in Start, so the dispatcher keeps no references to this
    /// destroyed component.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        EventDispatcher.Instance.RemoveListener<UpdateRespawnPieceEvent>(OnUpdateRespawnPieceEvent);
        EventDispatcher.Instance.RemoveListener<RespawnSetSpawnSequence>(OnRespawnSetSpawnSequence);
        EventDispatcher.Instance.RemoveListener<RespawnSetNoneEvent>(OnRespawnSetNone);
        EventDispatcher.Instance.RemoveListener<ForcePlaceFlyingPiece>(OnForcePlaceFlyingPiece);
        EventDispatcher.Instance.RemoveListener<LevitatePieceEvent>(OnLevitatePieceEvent);
        EventDispatcher.Instance.RemoveListener<InputToggledEvent>(OnInputToggledEvent);
    }

    /// <summary>
    /// While levitating, the respawn follows the animated object, and the collider offset is set to
    /// start minus current. Example: start (0,0) and follow at (10,5) give offset (-10,-5), so with
    /// unit scale the collider stays at (0,0).
    /// </summary>
    protected void Update()
    {
        if (m_levitationDef.Enabled)
        {
            gameObject.transform.position = m_followOnLevitation.transform.position;

            var diff = m_colliderPosOnLevitationStart - m_followOnLevitation.transform.position;

            m_boxCollider.offset = new Vector2(diff.x, diff.y);
        }
    }

    #region Events

    /// <summary>
    /// Anything that turns input back on during a booster drop is immediately overridden, until
    /// spawnAnimationEnded sees a non-booster piece.
    /// </summary>
    private void OnInputToggledEvent(InputToggledEvent e)
    {
        if (m_isBoosterDropInProgress && e.IsEnabled)
        {
            InputController.Instance.InputEnabled = false;
        }
    }

    /// <summary>
    /// Places the levitating piece as if tapped at its current position; does nothing when not
    /// levitating.
    /// </summary>
    private void OnForcePlaceFlyingPiece(ForcePlaceFlyingPiece e)
    {
        if (m_levitationDef.Enabled)
        {
            OnTouchEnded(gameObject.transform.position);
        }
    }

    /// <summary>
    /// Order matters: the current piece is pushed back into the queue before SetPiece replaces it
    /// with the event's type.
    /// </summary>
    private void OnLevitatePieceEvent(LevitatePieceEvent e)
    {
        Log("OnLevitatePieceEvent");

        m_dragSource = PieceDragSource.RespawnLevitation;

        PreserveQueue(GameManager.Instance.GameBoard.Souls);
        Toggle(true);
        
        // SetPiece runs while Enabled is still false for this levitation, so it only ends a
        // levitation that was already running.
        SetPiece(e.PieceType, DEFAULT_PIECE_POSITION);
        m_isNeedToSelectPieceAfterReset = true;
        // IsDragInProgress is held true only for the ResetState call and cleared right after it.
        IsDragInProgress = true;
        ResetState();

        IsDragInProgress = false;


        m_levitationDef.Enabled = true;
        // Saved so EndLevitatation can put the respawn back where it was.
        m_levitationDef.StartPosition = transform.position;
        m_levitationDef.NewPosition = e.Pos;
        m_levitationDef.NewPosition.z = -8.3f;
        m_levitationDef.Point = e.Point;

        transform.position = m_levitationDef.NewPosition;
        // Hides the respawn's own sprite while the piece floats; EndLevitatation shows it again.
        m_spriteRenderer.enabled = false;

        ((BoxCollider2D) m_boxCollider).size = new Vector2(95f, 95f);

        // The skin is applied after SetPiece, which was called with the default skin.
        m_piece.GetComponent<Piece>().SetSkin(e.PieceSkin);

        // Cleared again in EndLevitatation.
        InputController.Instance.Levitation = true;
        AnimateLevitation();
    }

    /// <summary>
    /// Undoes what OnLevitatePieceEvent set: position, sprite visibility, collider size and offset,
    /// input flag and animation. Returns early when not levitating, so repeated calls do nothing.
    /// </summary>
    private void EndLevitatation()
    {
        if (!m_levitationDef.Enabled)
        {
            return;
        }

        InputController.Instance.Levitation = false;

        Log("EndLevitatation");
        m_dragSource = PieceDragSource.Respawn;

        StopLevitation();
        m_levitationDef.Enabled = false;

        transform.position = m_levitationDef.StartPosition;
        m_spriteRenderer.enabled = true;

        ((BoxCollider2D) m_boxCollider).size = new Vector2(150, 150f);
        // Update stops adjusting the offset once Enabled is false, so it has to be zeroed here or
        // the collider would stay displaced.
        m_boxCollider.offset = Vector2.zero;

        Toggle(false);
        EventDispatcher.Instance.Raise(new EndPieceLevitation());

        // With the shop open the respawn stays toggled off; otherwise it is toggled back on with
        // the second flag set.
        if (GameManager.Instance.IsShopOpened)
        {
            Toggle(false);
        }
        else
        {
            Toggle(true, true);
        }
    }

    /// <summary>
    /// Any new piece ends an active levitation after the base class has placed it.
    /// </summary>
    protected override void SetPiece(PieceType type, Vector3 position, int skin = 0, bool inShop = false)
    {
        Log("SetPiece");
        base.SetPiece(type, position, skin, inShop);
        if (m_levitationDef.Enabled)
        {
            EndLevitatation();
        }
    }

    protected override void OnTouchEnded(Vector3 touchPosition)
    {
        // Touches are ignored when this region or global input is disabled.
        if (!m_isTouchEnabled || !InputController.Instance.InputEnabled)
        {
            return;
        }

        Log("OnTouchEnded");

        // A tap without dragging while levitating raises TapGameBoardWhenPieceSelectedEvent with
        // the stored board point instead of running the base drop handling; drags and normal
        // touches go to the base class.
        if (!IsDragInProgress && m_levitationDef.Enabled)
        {
            Log("Raise(new TapGameBoardWhenPieceSelectedEvent");
            EventDispatcher.Instance.Raise(new TapGameBoardWhenPieceSelectedEvent
            {
                Piece = m_piece.GetComponent<Piece>(),
                Point = m_levitationDef.Point,
                Source = new PieceDragSourceDef
                {
                    Id = m_dragSource,
                    Tag = m_tag
                }
            });
        }
        else
        {
            base.OnTouchEnded(touchPosition);
        }
    }

    /// <summary>
    /// No shine while the shop is open.
    /// </summary>
    protected override void ShowShine()
    {
        if (GameManager.Instance.IsShopOpened)
            return;

        base.ShowShine();
    }

    /// <summary>
    /// Builds the queue for the current stage attempt from two parsed sequences and the event's
    /// switch table. The zero-switch and no-switch paths append to existing entries, while the
    /// switch path replaces the list.
    /// </summary>
    private void OnRespawnSetSpawnSequence(RespawnSetSpawnSequence e)
    {
        // Applied before parsing and padding, so the random fill below uses these weights.
        m_randomPiece.ApplyCustomWeights(e.CustomDropWeights);

        string tmp;
        var firstSequence = m_randomPiece.ParseSpawnSequence(e.FirstDropSequence, out tmp);
        var secondSequence = m_randomPiece.ParseSpawnSequence(e.SecondDropSequence, out tmp);

        // The attempt count picks the switch entry and wraps around. Example: with 3 switches,
        // attempt 4 becomes 4 % 3 = 1.
        int attemptNum = LevelsController.Instance.GetStageAttempts(GameManager.Instance.CurrentLevel.Id, GameManager.Instance.CurrentStage);

        var sequenceSwitchings = e.SequenceSwitch;
        var switchingsCount = sequenceSwitchings.Length;

        if (switchingsCount > 0)
        {
            if (attemptNum >= switchingsCount)
            {
                attemptNum = attemptNum % switchingsCount;
            }
            var switchInfo = sequenceSwitchings[attemptNum];

            int newSequenceStart = switchInfo.Move;
            int newSequenceLenght = switchInfo.Lenght;

            // A Move of 0 keeps the first sequence unchanged, and the second sequence is not used.
            if (newSequenceStart == 0)
            {
                foreach (var pieceType in firstSequence)
                {
                    m_sequence.Add(new SequenceEntry
                    {
                        PieceType = pieceType,
                    });
                }
            }
            else
            {
                // If the first sequence is shorter than Move, it is appended as is and the method
                // returns, which skips the padding and trimming below.
                if (firstSequence.Count < newSequenceStart)
                {
                    foreach (var pieceType in firstSequence)
                    {
                        m_sequence.Add(new SequenceEntry
                        {
                            PieceType = pieceType,
                        });
                    }
                    Logger.LogError("Can't generate spawn sequence! Second sequence switch value is bigger than normal sequence lenght!");
                    return;
                }
                
                m_sequence = new List<SequenceEntry>();
                
                // Takes the first Move entries of the first sequence, then up to Lenght entries of
                // the second.
                for (int i = 0; i < switchInfo.Move; i++)
                {
                    m_sequence.Add(new SequenceEntry
                    {
                        PieceType = firstSequence[i],
                    });
                }
                
                int insertPiecesCount = newSequenceLenght;
                for (int i = 0; i < System.Math.Min(secondSequence.Count, insertPiecesCount); ++i)
                {
                    m_sequence.Add(new SequenceEntry
                    {
                        PieceType = secondSequence[i]
                    });
                }
                
                // A Lenght of int.MaxValue lets the second sequence take over the rest. Otherwise
                // the first resumes at Move + 1. Example: first A,B,C,D,E with Move 2, Lenght 1
                // and second X,Y gives A,B,X,D,E.
                if (newSequenceLenght != int.MaxValue)
                {
                    for (int i = switchInfo.Move + 1; i < firstSequence.Count; i++)
                    {
                        m_sequence.Add(new SequenceEntry
                        {
                            PieceType = firstSequence[i]
                        });
                    }
                }
            }
        }
        else
        {
            foreach (var pieceType in firstSequence)
            {
                m_sequence.Add(new SequenceEntry
                {
                    PieceType = pieceType,
                });
            }
        }

        
        int totalAvailableMoves = GameManager.Instance.MissionController.GetCurrentMovesLimitMission().CurrentValue;
        // Pads to one more entry than the remaining moves. Example: 20 moves left gives at least
        // 21 entries.
        int targetedMoves = totalAvailableMoves + 1;
        while (m_sequence.Count < targetedMoves)
        {
            m_sequence.Add(new SequenceEntry
            {
                PieceType = m_randomPiece.GetRandomPieceType(),
            });
        }

        // Sheriff levels are padded to 150 entries. Other levels without purchased extra moves are
        // cut to exactly targetedMoves, and a zero-length RemoveRange is fine when the count
        // already matches.
        if (GameManager.Instance.GameBoard.Level.LevelConfig.LevelType == LevelType.Sheriff)
        {
            while (m_sequence.Count < 150)
            {
                m_sequence.Add(new SequenceEntry
                {
                    PieceType = m_randomPiece.GetRandomPieceType(),
                });
            }
        }
        else if (!GameManager.Instance.ExtraMovesPurchased)
        {
            m_sequence.RemoveRange(targetedMoves, m_sequence.Count - targetedMoves);
        }

        PrintSequence(string.Empty);
    }

    public void PrintSequence(string comment = "")
    {
    }

    /// <summary>
    /// Pushes the current piece type and the soul stored under the Respawn key back to the front of
    /// the queue. It then drops that key so SpawnNewPiece can re-attach the soul. Does nothing when
    /// there is no piece; the soul is null when the key is absent.
    /// </summary>
    private void PreserveQueue(Dictionary<object, PieceSoul> souls)
    {
        if (m_piece != null)
        {
            Logger.Log("PreserveQueue");

            PieceSoul soul = null;
            souls.TryGetValue(PieceDragSource.Respawn, out soul);
            
            m_sequence.Insert(0, new SequenceEntry
            {
                PieceType = m_piece.GetComponent<Piece>().CurrentType,
                PieceSoul = soul
            });
            souls.Remove(PieceDragSource.Respawn);
        }
    }

    /// <summary>
    /// Optionally saves the current piece to the queue, then empties the respawn by setting
    /// PieceType.None.
    /// </summary>
    private void OnRespawnSetNone(RespawnSetNoneEvent e)
    {
        Log("OnRespawnSetNone");
        if (e.PreserveQueue)
        {
            PreserveQueue(e.Souls);
        }

        SetPiece(PieceType.None, DEFAULT_PIECE_POSITION);
    }

    #endregion

    private void EnableAllInventory(bool value)
    {
        m_inventoryItems.ForEach(e => e.IsTouchEnabled = value);
    }

    /// <summary>
    /// Crystal, Saw and Helicopter are the three booster types.
    /// </summary>
    private bool IsPieceIsBooster(PieceType type)
    {
        return type == PieceType.Crystal || type == PieceType.Saw || type == PieceType.Helicopter;
    }

    /// <summary>
    /// Only boosters are handled. The piece is animated into the inventory slot of the same type.
    /// spawnAnimationEnded then re-enters OnUpdateRespawnPieceEvent with PieceType None and
    /// PreserveQueue off, so the next queued piece replaces the booster.
    /// </summary>
    private void MovePieceToInventory(PieceType type, UpdateRespawnPieceEvent e)
    {
        if (IsPieceIsBooster(type))
        {
            // Ensures at least one queued entry for the follow-up spawn.
            if (this.m_sequence.Count == 0)
            {
                Logger.LogWarning("Sequence is empty! let's add one to the seqence");
                this.m_sequence.Add(new SequenceEntry
                {
                    PieceType = m_randomPiece.GetRandomPieceType(),
                });
            }
            bool boosterTutorialShown = Config.UserManager.Instance.GetValue("BoostersTutorialShowed", false);
            
            e.PieceType = PieceType.None; // no piece in respawn
            // First throws if no inventory slot has this type.
            var inventory = m_inventoryItems.First(it => it.CurrentType == type);
            
            // Occupied means neither free nor blocked, and this choice picks which ending
            // animation runs below.
            bool isInventoryOccupied = !inventory.IsFree && !inventory.IsBlocked;
            Vector3 spritePosition = inventory.transform.position + inventory.GetDefaultSpritePosition();
            var dummyPiece = m_piece;
            // The tutorial plays only if it was never shown and the slot is not occupied.
            bool isFirstBooster = !boosterTutorialShown && !isInventoryOccupied;
            
            if (inventory.IsBlocked)
            {
                Logger.LogError("inventory.IsBlocked = true, , " + inventory.CurrentType);
            }

            InputController.Instance.InputEnabled = false;
            m_isBoosterDropInProgress = true;

            // If the follow-up spawn yields another booster, that nested call starts its own drop,
            // so the flag and input stay off until a non-booster arrives.
            System.Action spawnAnimationEnded = () =>
            {
                e.PreserveQueue = false;
                
                OnUpdateRespawnPieceEvent(e);
                
                // boosters suck, failsafe
                if (!IsPieceIsBooster(m_piece.CurrentType))
                {
                    m_isBoosterDropInProgress = false;
                    InputController.Instance.InputEnabled = true;
                }
            };

            var rays = RaysHost.FastInstantiate().GetComponent<RaysHost>();
            // Parented to the flying piece so the rays move with it.
            rays.transform.SetParent(dummyPiece.transform, false);

            float raysDuration = .2f;

            var shadow = SpriteShadow.FastInstantiate().GetComponent<SpriteShadow>();
            shadow.transform.position = new Vector3(Camera.main.orthographicSize / 2, DialogGeneric2.GetScreenHeight() / 2f);
            shadow.Animation(true, raysDuration);

            // Fades rays and shadow out midway; destroyObjects frees them when either ending
            // completes.
            UnityAction hideObjects = () =>
            {
                rays.AnimationRays(false, raysDuration);
                shadow.Animation(false, raysDuration);
            };

            UnityAction destroyObjects = () =>
            {
                rays.FastDestroy();
                shadow.FastDestroy();
            };

            float jumpDuration = .6f;
            
            rays.AnimationRays(true, raysDuration);

            // Runs only if no tutorial is active now and still none 0.9 s later. It slows time
            // scale to 0.15 over 0.5 s and marks the tutorial as shown. After 0.14 s it restores
            // the scale to 1 over 0.2 s, and the text appears 1 s after that.
            if (isFirstBooster)
            {
                TutorialController tutorialController = FindObjectOfType<TutorialController>();
                if (tutorialController != null)
                {
                    if (tutorialController.GetCurrentTutorial() == null)
                    {
                        DOTween.Sequence().AppendInterval(.9f).AppendCallback(() =>
                        {
                            if (tutorialController.GetCurrentTutorial() == null)
                            {
                                DOTween.To(() => Time.timeScale, x => Time.timeScale = x, .15f, .5f).SetEase(Ease.InExpo).OnComplete(() =>
                                {
                                    Config.UserManager.Instance.SetValue("BoostersTutorialShowed", true);
                                    DOTween.Sequence().
                                        AppendInterval(.14f).AppendCallback(() =>
                                        {
                                            DOTween.To(() => Time.timeScale, x => Time.timeScale = x, 1f, .2f);
                                        }).AppendInterval(1f).AppendCallback(() =>
                                        {
                                            TextBober.CreateAndShow(Localizator.Instance.Get("tutorial.booster"));
                                        });
                                });
                            }
                        });
                    }

                }
            }
            
            // Shared start: flash, scale to the slot's piece scale, pause, hide the effects, then
            // jump to the slot's sprite position. Each branch below appends its own ending.
            var seq = DOTween.Sequence();
            
            seq.AppendCallback(() =>
                {
                    UpdateSortingLayer(true);
                    ParticleFactory.Instance.Play(ParticleNames.Flash, dummyPiece.transform.position, true);
                })
                .Append(dummyPiece.transform.DOScale(inventory.GetPieceScale(), 0.4f).SetEase(Ease.OutBack))
                .AppendInterval(.7f)
                    .AppendCallback(() => { hideObjects(); })
                    .AppendInterval(0.1f)
                    .Append(dummyPiece.transform.DOJump(spritePosition, jumpPower: 150, numJumps: 1, duration: jumpDuration));
                
            if (isInventoryOccupied)
            {
                // Creates a hidden slot piece if the slot has none available.
                if (inventory.AvailableCount == 0)
                {
                    inventory.CreateNewPiece();
                    inventory.GetPiece().gameObject.SetActive(false);
                }

                // Starting from zero scale makes the DOScale step grow the piece in from nothing.
                dummyPiece.transform.localScale = Vector3.zero;
                
                seq.AppendCallback(() =>
                    {
                        GameSoundManager.PlayRewardEffect(CurrencyType.PgotCrystal);

                        dummyPiece.transform
                            .DOPunchScale(new Vector3(0.1f, 0.1f, 0.0f), 0.2f, 1, 1f)
                            .SetEase(Ease.InOutSine);
                    })
                    .AppendInterval(raysDuration)
                    .OnComplete(() =>
                    {
                        // Effects are destroyed, the slot gets its piece, the next respawn piece
                        // spawns, and only then is the slot marked free.
                        destroyObjects();
                        
                        inventory.CreateNewPiece();
                        spawnAnimationEnded();
                        inventory.IsFree = true;
                    });
            }
            else
            {
                // Here the piece spins and is flung to a random side down to y = -100. The next
                // piece spawns when the jump lands, and the spin is killed at the same moment.
                dummyPiece.transform.localScale = Vector3.zero;
                float duration = 0.75f;
                seq.AppendCallback(() =>
                    {
                        GameSoundManager.PlayIncorrectEffect();
                        
                        inventory.gameObject.transform
                            .DOPunchScale(new Vector3(0.15f, 0.15f, 0.0f), 0.4f, 2, 1f);
                        
                        var rotationSeq = DOTween.Sequence().Append(dummyPiece.transform.DORotate(
                            new Vector3(0.0f, 0.0f,
                                RandomUtils.Boolean() ? 360 : -360),
                            duration: 1.5f,
                            RotateMode.FastBeyond360)).SetLoops(3);

                        var pos = dummyPiece.transform.position;
                        dummyPiece.transform.DOJump(
                                endValue: new Vector3(
                                    RandomUtils.Boolean() ? pos.x - 200.0f : pos.x + 250.0f,
                                    -100.0f,
                                    pos.z),
                                jumpPower: 350.0f,
                                numJumps: 1,
                                duration: duration)
                            .OnComplete(() =>
                            {
                                spawnAnimationEnded();
                                
                                rotationSeq.Kill();
                            });
                    })
                    .AppendInterval(duration)
                    .AppendCallback(() => { DOTween.To(() => dummyPiece.Alpha, x => dummyPiece.Alpha = x, 1f, 0.2f); })
                    .AppendInterval(0.2f)
                    .OnComplete(() =>
                    {
                        destroyObjects();
                    });
            }
        }
    }

    /// <summary>
    /// Main spawn step: rebalance the queue front, optionally save the current piece, place the new
    /// piece, select it, then move it to the inventory if it is a booster.
    /// </summary>
    private void OnUpdateRespawnPieceEvent(UpdateRespawnPieceEvent e)
    {
        Log("OnUpdateRespawnPieceEvent");
        
        CheckCellsKiller();
        
        if (e.PreserveQueue)
        {
            // Falls back to the board's souls dictionary when the event carries none.
            PreserveQueue(e.Souls ?? GameManager.Instance.GameBoard.Souls);
        }

        // spawn piece
        if (e.PieceType == PieceType.None)
        {
            // None means take the next piece from the queue; any other type is placed directly.
            SpawnNewPiece(e.Matrix, e.ModifiersMatrix, e.Souls);
        }
        else if (e.PieceType == PieceType.Crystal)
        {
            SetPiece(e.PieceType, DEFAULT_PIECE_POSITION);
        }
        else
        {
            SetPiece(e.PieceType, DEFAULT_PIECE_POSITION);
        }
        

        // Selection is skipped while the shop is open.
        if (!GameManager.Instance.IsShopOpened)
        {
            SelectPiece();
        }

        // For a helipad drop, the piece is invisible for 0.7 s and then turns white, while it pops
        // to scale 1.3 and back to m_pieceScale.
        if (e.IsHelipadUsed)
        {
            Sequence seq = DOTween.Sequence();

            Renderer renderer = m_piece.GetRenderer();
            if (renderer != null)
            {
                seq.AppendCallback(() => { m_piece.Color = new Color(0.0f, 0.0f, 0.0f, 0.0f); })
                   .AppendInterval(.7f)
                   .AppendCallback(() => { m_piece.Color = Color.white; })
                   .OnComplete(() =>
                   {
                       UpdateSortingLayer(false);
                       GameSoundManager.PlayInstallationFiguresEffect();
                   });
            }

            seq.Append(m_piece.transform.DOScale(1.3f, 0.1f))
               .Append(m_piece.transform.DOScale(m_pieceScale, 0.2f));
        }

        // Receives the type now held, so a freshly spawned booster starts its drop here.
        MovePieceToInventory(GetContainedPieceType(), e);
        
        EventDispatcher.Instance.Raise(new UpdateRespawnHintEvent());
    }

    private int GetBoostersCountInSequenceForRange(int from, int to)
    {
        var count = 0;
        int startIndex = from;
        int endIndex = to < m_sequence.Count ? to : m_sequence.Count - 1;
        for (int i = startIndex; i <= endIndex; ++i)
        {
            if (IsPieceIsBooster(m_sequence[i].PieceType))
            {
                ++count;
            }
        }

        return count;
    }

    /// <summary>
    /// Keeps a booster out of the front slot when the next drop starts the cells killer highlight
    /// or is one move before the target. Example: CurrentValue 8 and RemainingMovesWhenHighlight 7
    /// give movesBeforeKillerStart 1.
    /// </summary>
    private void CheckCellsKiller()
    {
        if (m_gameboard.CellsKiller == null)
        {
            return;
        }

        if (m_sequence.Count == 0)
        {
            return;
        }

        if (m_movesLimitMission == null)
        {
            m_movesLimitMission = GameManager.Instance.MissionController.GetMissionWithType(MissionName.MovesLimit);
        }
        
        // highlight start happened before next piece drop started
        // next piece drop and box destroy can be simultaneous
        var cellsKiller = m_gameboard.CellsKiller;
        int totalMoves              = m_movesLimitMission.CurrentValue;
        int totalMovesWhenTarget    = m_movesLimitMission.TargetValue;
        int movesBeforeEnd          = totalMoves - totalMovesWhenTarget;
        int movesBeforeKillerStart  = totalMoves - cellsKiller.RemainingMovesWhenHighlight;

        bool repeat;
        int iterations = 0;
        do
        {
            iterations++;
            repeat = false;
            
            int searchDirection = 0; // -1 = backward, 1 = forward
            int position = 0;
            
            // Position stays 0, so only the front entry is checked. The backward search starting
            // at 1 looks at index 1 alone, because stepping to 0 ends the loop.
            if (movesBeforeKillerStart == 1 && IsPieceIsBooster(m_sequence[position].PieceType))
            {
                // next drop starts box destruction and next piece is booster; box destruction has priority, booster down!
                searchDirection = -1;
            }
            else if (movesBeforeEnd == 1 && IsPieceIsBooster(m_sequence[position].PieceType))
            {
                searchDirection = 1;
            }
            
            if (searchDirection != 0 && position != -1)
            {
                PrintSequence("CheckCellsKiller: Before replace: ");
                int i = 1;
                // Example forward search: Saw, Crystal, B becomes B, Crystal, Saw. Index 1 is a
                // booster, so B at index 2 is swapped to the front.
                while (i > 0 && i < m_sequence.Count)
                {
                    var sequenceEntry = m_sequence[i];
                    if (!IsPieceIsBooster(sequenceEntry.PieceType))
                    {
                        repeat = true;
                        m_sequence.Swap(position, i);
                        break;
                    }

                    i += searchDirection;
                }

                // With no non-booster found, the front becomes A3 unless it carries a soul. Each
                // change sets repeat, so the next pass re-checks, with at most 50 passes.
                if (repeat == false)
                {
                    if (m_sequence[position].PieceSoul != null)
                    {
                        Logger.LogError("Can't change PieceType for piece with soul!");
                    }
                    else
                    {
                        m_sequence[position].PieceType = PieceType.A3;
                        repeat = true;
                    }
                }

                PrintSequence("CheckCellsKiller: After replace:  ");
            }
        } while (repeat == true && iterations < 50);
    }

    /// <summary>
    /// Pops the front entry, or a random type if the queue is empty, and moves its soul into the
    /// souls dictionary under the Respawn key before placing the piece.
    /// </summary>
    private void SpawnNewPiece(PieceType[,] currentMatrix, CellModifierType[,] modifiersMatrix, Dictionary<object, PieceSoul> souls)
    {
        Log("SpawnNewPiece");
        CheckCellsKiller();

        PieceType pieceType;

        Dictionary<object, PieceSoul> actualSouls = souls ?? GameManager.Instance.GameBoard.Souls;
        if (m_sequence.Count > 0)
        {
            var sequenceEntry = m_sequence[0];
            pieceType = sequenceEntry.PieceType;

            // The stale soul is always removed from the board's dictionary, but a new one is added
            // to actualSouls, which may be the dictionary passed in.
            GameManager.Instance.GameBoard.Souls.Remove(PieceDragSource.Respawn);
            if (sequenceEntry.PieceSoul != null)
            {
                actualSouls.Add(PieceDragSource.Respawn, sequenceEntry.PieceSoul);
            }

            m_sequence.Remove(sequenceEntry);
        }
        else
        {
            pieceType = m_randomPiece.GetRandomPieceType();
            if (Bot.Instance.Mode != BotMode.None)
            {
                Logger.LogError("Can't use GetRandomPieceType for bot. Please prefill sequence in m_randomPiece.");
            }
        }
        // Only a booster equal to the previous type is rerolled, and it is rerolled until it
        // differs; repeated regular pieces are kept.
        while (m_prevPieceType == pieceType)
        {
            if (IsPieceIsBooster(pieceType))
            {
                pieceType = m_randomPiece.GetRandomPieceType();
            }
            else
            {
                break;
            }
        }

        // On refusal, the method recurses and draws the next entry.
        if (!IsCanSpawPiece(pieceType, currentMatrix, modifiersMatrix, souls))
        {
            SpawnNewPiece(currentMatrix, modifiersMatrix, souls);
            return;
        }
        
        SetPiece(pieceType, DEFAULT_PIECE_POSITION);
        m_prevPieceType = pieceType;

        PieceSoul soul;
        // Adds the soul graphics when a soul was stored for the respawn.
        if (m_piece != null && actualSouls.TryGetValue(PieceDragSource.Respawn, out soul))
        {
            GameBoardRenderer.AddSoulRelatedGraphics(m_piece, soul);
        }
    }

    private bool IsCanSpawPiece(PieceType pieceInRespawn, PieceType[,] currentMatrix, CellModifierType[,] modifiersMatrix, Dictionary<object, PieceSoul> souls)
    {
        return true;
    }

    /// <summary>
    /// Records the start position for the collider offset in Update, moves the animator root here
    /// and fires the Levitation trigger.
    /// </summary>
    private void AnimateLevitation()
    {
        Log("AnimateLevitation");
        HideShine(false);
        m_colliderPosOnLevitationStart = transform.position;

        m_followOnLevitation.transform.parent.parent.position = transform.position;

        m_followOnLevitation.transform.parent.parent.GetComponent<Animator>().SetTrigger("Levitation");
    }

    private void StopLevitation()
    {
        // Returns the levitation animator to its idle state.
        m_followOnLevitation.transform.parent.parent.GetComponent<Animator>().SetTrigger("Idle");
    }

    /// <summary>
    /// Each piece becomes its abbreviation on its own line, with a line holding a single space
    /// between entries. Example: A and B give "A", " ", "B" lines.
    /// </summary>
    public string GetWinDropSequence()
    {
        var sequence = m_randomPiece.GenerateWinSequenceOfRandomPieces();

        var strb = new StringBuilder();
        for (int i = 0; i < sequence.Count; i++)
        {
            if (i != 0)
                strb.AppendLine(" ");

            strb.AppendLine($"{PieceTypeUtils.RestoreAbbreviationFromPieceName(sequence[i].ToString())}");
        }

        return strb.ToString();
    }

    private void Log(string message)
    {
    }
}
