/*
 * Lets the player combine a head skin and a dress skin on one Spine skeleton using the arrow keys.
 * Up and down select which part is edited; left and right step that part's id within 1 to 11. A
 * changed id sets m_requireUpdate, and that same frame UpdateSkins builds a new combined skin from
 * the two ids. Separately, the looping animation on track 0 is restarted whenever m_animationName
 * differs from the last one played.
 */
using Spine.Unity;
using Spine.Unity.AttachmentTools;
using UnityEngine;

public class _TestSpine2Skins : MonoBehaviour
{
	public enum PART_TARGET
	{
		Head,
		Dress,
	}

	public SkeletonAnimation m_mainSkeleton;
	public PART_TARGET m_currPart = 0;

	[SpineSkin]
	public string m_faceName = string.Empty;
	[SpineSkin]
	public string m_dressName = string.Empty;

	[SpineAnimation]
	public string m_animationName;

    bool m_requireUpdate = false;

	string m_currAnimationName = string.Empty;

	Spine.Skin m_equippedSkin = null;
	
	public int m_faceId = 1;
	public int m_dressId = 1;

	void Start()
	{
		UpdateSkins();
    }

	/// <summary>
	/// Pads ids below 10 with a zero to match the skin names: 5 gives "head_05" and 11 gives
	/// "head_11".
	/// </summary>
	string GetFaceSkinName(int id)
	{
		string result = string.Empty;

		if(id < 10)
		{
			result = "head_0" + id;
		}
		else
		{
			result = "head_" + id;
		}

		return result;
	}

	string GetDressSkinName(int id)
	{
		string result = string.Empty;

		if(id < 10)
		{
			result = "dress_0" + id;
		}
		else
		{
			result = "dress_" + id;
		}

		return result;
	}

    void UpdateSkins()
    {
        Spine.Skeleton skeleton = m_mainSkeleton.Skeleton;
        Spine.SkeletonData skeletonData = skeleton.Data;

		// Both skins are looked up by name in the skeleton data each time, so the ids must map to
		// skins that exist there.
		Spine.Skin skinF = skeletonData.FindSkin(GetFaceSkinName(m_faceId));
		Spine.Skin skinD = skeletonData.FindSkin(GetDressSkinName(m_dressId));

		// A fresh skin is built on each update, adding the face and then the dress, and it
		// replaces m_equippedSkin.
		m_equippedSkin = new Spine.Skin("EquipSkin");
		m_equippedSkin.Append(skinF);
		m_equippedSkin.Append(skinD);

		skeleton.SetSkin(m_equippedSkin);

		// Resetting the slots to the setup pose makes the slots take the new skin's attachments.
		// Update(0) then applies the change right away without moving the animation forward.
		skeleton.SetSlotsToSetupPose();
		m_mainSkeleton.Update(0);
    }

	void Update()
	{
		//========= CHANGE FACE AND DRESS
		if(Input.GetKeyDown(KeyCode.LeftArrow))
		{
			if(m_currPart == PART_TARGET.Head) // Change Head
			{
				m_faceId--;
                
				// Clamps at 1, so pressing left at id 1 keeps 1 but still triggers a skin rebuild.
				if(m_faceId < 1)
				{
					m_faceId = 1;
				}
			}
			else if(m_currPart == PART_TARGET.Dress) // Change Dress
			{
				m_dressId--;

				if(m_dressId < 1)
				{
					m_dressId = 1;
				}
			}

			m_requireUpdate = true;
		}
		else if(Input.GetKeyDown(KeyCode.RightArrow))
		{
			if(m_currPart == PART_TARGET.Head)
			{
				m_faceId++;
                
				// Clamps at 11; for example, pressing right at 11 stays at 11.
				if(m_faceId > 11)
				{
					m_faceId = 11;
				}
			}
			else if(m_currPart == PART_TARGET.Dress)
			{
				m_dressId++;

				if(m_dressId > 11)
				{
					m_dressId = 11;
				}
			}
            
			m_requireUpdate = true;
		}
        
        //========= CHANGE PART
		if(Input.GetKeyDown(KeyCode.UpArrow))
		{
			// Up selects Head only from Dress, and Down selects Dress only from Head. Part changes
			// do not rebuild the skin.
			if(m_currPart == PART_TARGET.Dress)
			{
				m_currPart = PART_TARGET.Head;
			}
		}
		else if(Input.GetKeyDown(KeyCode.DownArrow))
		{
			if(m_currPart == PART_TARGET.Head)
			{
				m_currPart = PART_TARGET.Dress;
			}
		}
        
		if(m_requireUpdate == true)
		{
			UpdateSkins();
			m_requireUpdate = false;
		}

		//========= CHANGE ANIMATION
		if(m_currAnimationName != m_animationName)
		{
			// m_currAnimationName starts empty, so the first frame starts m_animationName. Later
			// edits to the field in the inspector restart it on track 0 with looping.
			m_mainSkeleton.state.SetAnimation(0, m_animationName, true);

			m_currAnimationName = m_animationName;
		}
	}
}
