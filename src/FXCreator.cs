/*
 * Spawns an effect on the game board for each broadcast piece-built event. The component listens
 * only while enabled, skips other event types, logs the event's type, match step and cell, then
 * places a copy of the effect prefab at that cell.
 */
using UnityEngine;

public class FXCreator : MonoBehaviour, IBroadcastEventListner
{
	[SerializeField]
	private Transform	spawnEffect;
	private GameBoard 	gameBoard;
	        
	protected virtual void OnEnable()
    {
		EventDispatcher.Instance.AddBroadcastListner(this);
		// Spawned effects are parented to the GameBoard found here, so one must exist in the scene
		// when this is enabled.
		gameBoard = FindObjectOfType<GameBoard>();
	}
    
    protected virtual void OnDisable()
    {
		EventDispatcher.Instance.RemoveBroadcastListner(this);
	}

	public void OnBroadcastEvent(BroadcastEvent e)
    {
        if (e.Event is PieceBuildedEvent)
        {
            PieceBuildedEvent pieceBuildedEvent = (e.Event as PieceBuildedEvent);

            string msg = string.Format("PieceBuildedEvent: type:{0}, matchStep:{1}, cellpoint:{2}",
                pieceBuildedEvent.PieceType, pieceBuildedEvent.MatchStep, pieceBuildedEvent.Point);

            Debug.Log(msg);

            Transform mySpawnObj = Transform.Instantiate(spawnEffect);

            mySpawnObj.SetParent(gameBoard.transform);

            mySpawnObj.transform.localScale = new Vector3(30, 30, 30);
            mySpawnObj.transform.localRotation = Quaternion.Euler(-20, 0, 0);
            // Cells map to board space at 99 units each, with y shifted down 10; cell (2, 3) lands
            // at (198, 287, -2).
            mySpawnObj.transform.localPosition = new Vector3(
                pieceBuildedEvent.Point.Value.x * 99, pieceBuildedEvent.Point.Value.y * 99 - 10, -2);
        }
    }
}
