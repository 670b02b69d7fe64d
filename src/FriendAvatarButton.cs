/*
 * Cycles which friend's picture is shown on the front avatar of a group when the button is
 * pressed. OnClick blocks further clicks for half a second, then calls ChangeAvatar. ChangeAvatar
 * picks the avatar at the last sibling index under this object's parent and looks up the avatar
 * whose ID is next in a 1..count cycle. It hands both to ShowAnimation, which exchanges their
 * pictures by swapping ImageLoader texture paths, and then swaps the two IDs so the next press
 * continues the cycle.
 */
using Sellevo.Core;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using DG.Tweening;
using Sellevo.Core.Configuration;

public class FriendAvatarButton : MonoBehaviour
{
    [SerializeField]
    private Button m_button;

	/// <summary>
	/// The other avatar takes the front picture at once, while the front one turns edge-on over
	/// 0.15 s, switches to the saved path, then turns back over another 0.15 s.
	/// </summary>
	private void ShowAnimation(Transform lastTransform, LevelFriendAvatar findAvatar, LevelFriendAvatar lastAvatar)
	{
		var findRender = findAvatar.gameObject.GetComponentInChildren<ImageLoader>();
		var lastRender = lastAvatar.gameObject.GetComponentInChildren<ImageLoader>();
		
		var buf = findRender.TexturePath;
        
		findRender.TexturePath = lastRender.TexturePath;
		DOTween.Sequence().Append(lastTransform.DOLocalRotate(new Vector3(0, 90, 0), 0.15f, RotateMode.LocalAxisAdd)).
		AppendCallback(() =>
		{
			lastRender.TexturePath = buf;
		}).
		Append(lastTransform.DOLocalRotate(new Vector3(0, -90, 0), 0.15f, RotateMode.LocalAxisAdd));
	}

    private void ChangeAvatar()
    {
        Transform parent = gameObject.transform.parent;
        var avatars = parent.GetComponentsInChildren<LevelFriendAvatar>();
        var countAvatars = avatars.Count();
        Sellevo.Core.Logger.Assert(countAvatars != 0, "FriendAvatarButton::ChangeAvatar() - countAvatars == 0");

        if (countAvatars > 1)
        {
            var firstAvatar = avatars.FirstOrDefault(e => e.transform.GetSiblingIndex() == countAvatars - 1);
            Sellevo.Core.Logger.Assert(firstAvatar != null, "FriendAvatarButton::ChangeAvatar() - firstAvatar == null");

            if (firstAvatar != null)
            {
                int ownID = firstAvatar.ID;
                // With three avatars, a front ID of 3 wraps to 1, and an ID of 2 gives 3.
                int idFind = ownID == countAvatars ? 1 : ownID + 1;

                LevelFriendAvatar findAvatar = avatars.FirstOrDefault(e => e.ID == idFind);
                Sellevo.Core.Logger.Assert(findAvatar != null, "FriendAvatarButton::ChangeAvatar() - firstAvatar == null");

                ShowAnimation(firstAvatar.transform, findAvatar.GetComponent<LevelFriendAvatar>(), firstAvatar.GetComponent<LevelFriendAvatar>());

                firstAvatar.ID = idFind;
                findAvatar.ID = ownID;
            }
        }
    }

    public void OnClick()
    {
        m_button.interactable = false;
        DOTween.Sequence().AppendInterval(0.5f).AppendCallback(() => m_button.interactable = true);
        ChangeAvatar();
    }
}
