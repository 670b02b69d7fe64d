/*
 * Plays the merge animation for one match step with DOTween, tagging most tweens with the step's
 * AnimationId. AnimateStep treats the first matched piece as the anchor and bounces it. When that
 * bounce completes, the other pieces fly to MatchPos, shrinking and fading, and are destroyed
 * seven seconds later. An overlay fades in over the anchor while StartGrowth pulses it three
 * times, and the third pulse clears the affected board cells. The anchor then fades out while
 * NewPiece fades in, jumps into place and springs to full scale. Start must run first, because it
 * caches the GameBoardRenderer that AnimateStep uses.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;

/// <summary>
/// Input for one step: MatchedPieces holds the anchor first, AffectedCells are cleared
/// mid-animation, MatchPos is where the other pieces gather, and NewPiece starts hidden until the
/// end.
/// </summary>
public class MatchAnimatorStepDef{
    public readonly List<GameObject> MatchedPieces = new List<GameObject>();
    public readonly List<CellPoint> AffectedCells = new List<CellPoint>();
    public int AnimationId;
    public Vector2 MatchPos;
    public GameObject NewPiece;
}

public class MatchAnimator : MonoBehaviour{
    public readonly float PIECE_PLACE_TIME = 0.3f;
    public readonly float STEP_TIME = 1.25f;
    [SerializeField]
    float firstScaleTime;    
    [SerializeField]
    float firstScaleAmount;
    [SerializeField]
    float moveToMatchPointTime;
    [SerializeField]
    float secondScaleAmount;
    [SerializeField]
    float spawnDelay;   
    public LevelCompletedShake Shake;
    [SerializeField]
    AnimationCurve spawnScaleCurve;    
    float finalScale = 0.4f;
    private GameBoardRenderer m_gameboardRenderer;
	public void Start(){
		m_gameboardRenderer = GetComponent<GameBoardRenderer> ();
	}
	void SetOpacity(GameObject obj, float opacity){
		Piece piece = obj.GetComponent<Piece> ();
		piece.Alpha = opacity;
	}
	GameObject CreateOverlay(){
		return PgotOverlay.FastInstantiate ();
	}
	public static GameObject ShowParticleAtPosition(Vector3 p, string name){
		return ParticleFactory.Instance.Play (name, p, true);
	}
    /// <summary>
    /// Flips on every StartGrowth call so punches alternate between (0.15, 0.3) and (0.3, 0.15); it
    /// is shared across calls, so the starting side depends on earlier steps.
    /// </summary>
    bool isGrowthSide = true;    
    /// <summary>
    /// Adds additionalScale to x and y for good (z becomes 0 through the two-argument constructor)
    /// before punching, so three calls at 0.18 grow the anchor by 0.54; returns timeSpeed
    /// unchanged.
    /// </summary>
    float StartGrowth(GameObject obj, float additionalScale, int animationId, float timeSpeed){
        Vector3 localScale = obj.transform.localScale;
        obj.transform.localScale = new Vector3(localScale.x + additionalScale, localScale.y + additionalScale);
        Vector3 worldScaleAddition = Vector3.zero;
        float scaleA = 0.15f;
        float scaleB = 0.3f;
        if (isGrowthSide){
            worldScaleAddition = new Vector3(scaleA, scaleB);
        }else{
            worldScaleAddition = new Vector3(scaleB, scaleA);
        }
        obj.transform.DOPunchScale(worldScaleAddition, timeSpeed, 1, 1).SetId(animationId).SetEase(Ease.InOutSine);
        isGrowthSide = !isGrowthSide;
        return timeSpeed;
    }
    /// <summary>
    /// Always returns 0. Step 0 jumps 15 units over 0.3 s, while later steps use a 0.01 s jump of
    /// height 0 so chained steps start almost at once; everything else runs from that jump's
    /// OnComplete.
    /// </summary>
    public float AnimateStep(MatchAnimatorStepDef def, int step){
		SetOpacity (def.NewPiece, 0);
		def.NewPiece.GetComponentInChildren<Piece>().SetSortingOrder(1);
		List<GameObject> pieces = def.MatchedPieces;
		GameObject first = pieces [0];
		first.GetComponentInChildren<Piece>().SetSortingOrder(1);
		// This removes the anchor from the caller's list, so the loop moves only the others, and
		// later counts exclude the anchor.
		pieces.RemoveAt (0);
		float durationJump = 0.3f;
        // These overwrite the serialized values on every call; the end of the animation sets
        // moveToMatchPointTime to 0.2, so each step starts again from 0.4.
        secondScaleAmount = 0.400f;
        moveToMatchPointTime = 0.4f;
		SetOpacity (first, 1);
		first.transform.DOJump (first.transform.position, step == 0 ? 15f : 0, 1, step == 0 ? durationJump : 0.01f).SetId (def.AnimationId).OnComplete (() => {            
			ShowParticleAtPosition (first.transform.position, ParticleNames.PieceEstab);
			DOTween.Sequence ().AppendInterval (0.05f).SetId (def.AnimationId).AppendCallback ((() => { 
				ShowParticleAtPosition (first.transform.position, ParticleNames.Absorb);                            
			}));
            foreach (GameObject piece in pieces) {
                Piece pieceScript = piece.GetComponentInChildren<Piece>();
                DOTween.Sequence ().SetId (def.AnimationId).Append (piece.transform.DOMove (def.MatchPos, moveToMatchPointTime).SetEase(Ease.InBack));
                DOTween.Sequence ().SetId (def.AnimationId).Append (piece.transform.DOScale (firstScaleAmount * 1.15f, firstScaleTime));
                // Both this shrink and the fade below wait firstScaleTime, so a piece first grows
                // and then shrinks and fades over the move time.
                DOTween.Sequence ().SetId (def.AnimationId).PrependInterval (firstScaleTime).Append (piece.transform.DOScale (secondScaleAmount, moveToMatchPointTime));
                DOTween.Sequence().SetId(def.AnimationId).PrependInterval(firstScaleTime).Append(DOTween.ToAlpha(() => pieceScript.Color, x => pieceScript.Color = x, 0f, moveToMatchPointTime).SetEase(Ease.InCirc)).OnComplete(() =>{
                    // This sequence has no id, so killing by AnimationId does not cancel the
                    // destroy.
                    DOTween.Sequence ().AppendInterval(7).AppendCallback(()=>{ 
                        PieceFactory.Instance.FastDestroy(piece.GetComponent<Piece>());
                    });
                });
            }
            float additionalScale = 0.18f;
            float timeSpeed = 0.15f;
            float numberOfSteps = 3;
            // 0.15 × 3 = 0.45 s of pulsing.
            float overall = timeSpeed * numberOfSteps;
            PgotOverlay overlay = first.GetComponentInChildren<PgotOverlay>();
			GameObject goOverlay = null;
			if (overlay == null) {
				GameObject overInst = CreateOverlay ();
				goOverlay = overInst;
			} else { 
				goOverlay = overlay.gameObject;
			}	
			// Stops tweens left on a reused overlay so they cannot override the near-transparent
			// alpha set below.
			goOverlay.transform.DOKill ();
			goOverlay.transform.position = first.transform.position;						
			SpriteRenderer render = goOverlay.GetComponent<SpriteRenderer> ();
			render.DOKill ();
			Color c = render.color;
			c.a = 0.01f;
			render.color = c;
			// This sequence has no id. It waits 0.38 s (0.4 × 0.95), fades the overlay in over
			// 0.315 s (0.45 × 0.7), and destroys it 0.45 s after the fade starts.
			DOTween.Sequence ()
                .AppendInterval(moveToMatchPointTime * 0.95f)
                .AppendCallback (() => {
				DOTween.Sequence().AppendCallback(()=>{
					render.DOFade(1, overall * 0.7f);
				});
			})
                .AppendInterval(overall)                
			.OnComplete (() => {
				goOverlay.GetComponent<PgotOverlay>().FastDestroy();
			});
            Sequence scale = DOTween.Sequence();
            scale.SetId(def.AnimationId);
            scale.AppendInterval(moveToMatchPointTime);
            // numberOfSteps - 1 gives two pulses here; the third comes in the callback below,
            // together with clearing cells.
            for (int i = 0; i < numberOfSteps - 1; i++) {                
                scale.AppendCallback(()=>{                    
                    StartGrowth(first, additionalScale, def.AnimationId, timeSpeed);
                });
                scale.AppendInterval(timeSpeed);                
            }
            scale.AppendCallback(() => {
                foreach (var cell in def.AffectedCells){
                     m_gameboardRenderer.RemoveFilledCell(cell, true);
                }                    
                ShowParticleAtPosition(first.transform.position, ParticleNames.ExplosionLight);
                StartGrowth(first, additionalScale, def.AnimationId, timeSpeed);
            });            
            scale.AppendInterval(timeSpeed * 0.5f);                
            scale.OnComplete(()=>{
                DOTween.Sequence().AppendInterval(0.15f).SetId(def.AnimationId).AppendCallback(()=>{
                    // The camera shakes on any later step, or when more than two pieces besides
                    // the anchor merged; the same threshold picks LightSuper, which is placed 25
                    // units lower.
                    GameSoundManager.PlayMatchEffect(pieces.Count() > 2, step > 0);
                    if (step > 0 || pieces.Count() > 2){
                        Shake.ShakeCamera();
                    }
                    
                    string particle = pieces.Count() >= 3 ? ParticleNames.LightSuper : ParticleNames.Light;
                    GameObject partObject = ShowParticleAtPosition(first.transform.position, particle);
                    var partPos = partObject.transform.position;
                    partPos.y -= 25;
                    partObject.transform.position = partPos;
                });                
                // Shortens the anchor-out/NewPiece-in crossfade to 0.2 s; the field keeps this
                // value until the next AnimateStep resets it.
                moveToMatchPointTime = 0.2f;
                Piece pieceScript = first.GetComponentInChildren<Piece>();
                DOTween.ToAlpha(() => pieceScript.Color, x => pieceScript.Color = x, 0f, moveToMatchPointTime).SetId(def.AnimationId).OnComplete(() =>{
                    DOTween.Sequence().AppendInterval(7).AppendCallback(()=>{ });
                });                
                Piece scriptP = def.NewPiece.GetComponentInChildren<Piece>();
                DOTween.ToAlpha(() => scriptP.Color, x => scriptP.Color = x, 1f, moveToMatchPointTime).SetEase(Ease.InCirc).SetId(def.AnimationId);
                durationJump = 0.3f;
                DOTween.Sequence().AppendInterval(0.15f).SetId(def.AnimationId).AppendCallback(()=>{
                    // NewPiece jumps to the anchor with height 50 over 0.3 s from scale 0.9; after
                    // 0.27 s it springs elastically to 1 over 0.8 s.
                    def.NewPiece.transform.DOJump(first.transform.position, 50, 1, durationJump).SetId(def.AnimationId);
                    def.NewPiece.transform.localScale = new Vector2(0.9f, 0.9f);
                    DOTween.Sequence().AppendInterval(durationJump * 0.9f).SetId(def.AnimationId).AppendCallback(()=>{
                        def.NewPiece.transform.DOScale(1f, 0.8f).SetEase(Ease.OutElastic).SetId(def.AnimationId);
                    });
                });                                    
            });
        });        
        return 0;
	}
}
