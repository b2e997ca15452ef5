/*
 * A clickable rocket for the Chinese New Year packet event that steers around a looping four-point
 * path in the camera view. Init builds the path and hides it. Play resets rotation and path index,
 * takes the first goal and spawns just left of the view. Update turns toward the goal and flies
 * forward, taking the next point once within one unit. A click reports the position to the event
 * mission and despawns at once.
 */
using System.Collections;
using UnityEngine;

public class CnyBird : MonoBehaviour, IFlyingBonusHandler
{
	// References.
	public bool			m_isInScreen;

	public GameObject 	m_spriteObjGO;
	public Transform 	m_targetDir;

	private EvtCnyCollectPackets m_eventMission;

	// Local data.
	private bool		m_clicked;
	private bool		m_entered;

	private Vector3[]	m_goalPointPosList;
	private int			m_pathIndex = 0;
	private Vector3		m_goalPosition;
	private Vector3		m_eulerRotCache;

	public float		m_speed = 1.0f;
	public float		m_rotSpeed = 1.0f;
	public float		m_startY = 2.0f;

	public void Init(EvtCnyCollectPackets evtMission)
	{
		m_eventMission = evtMission;

		gameObject.SetActive(false);

		float yDif = 0.5f;

		// Order: left edge, above centre, right edge, below centre, then wrapping back.
		m_goalPointPosList = new Vector3[4];
		m_goalPointPosList[0] = new Vector3(MainCameraSystem.MainCamMinPoint.x + 0.5f, m_startY);
		m_goalPointPosList[1] = new Vector3(0, m_startY + yDif);
		m_goalPointPosList[2] = new Vector3(MainCameraSystem.MainCamMaxPoint.x - 0.5f, m_startY);
		m_goalPointPosList[3] = new Vector3(0, m_startY - yDif);
	}

	public void Play()
	{
		ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.CNY_ROCKET_FLY);

		m_eulerRotCache = Vector3.zero;

		gameObject.SetActive(true);
		m_spriteObjGO.SetActive(true);

		m_pathIndex = 0;
		GetNewGoal();

		m_isInScreen = true;
		m_clicked = false;

		transform.SetPositionXY(MainCameraSystem.MainCamMinPoint.x - 1.0f, m_startY);
	}

	void Despawn()
	{
		gameObject.SetActive(false);
		m_isInScreen = false;
	}

	public void OnClick()
	{
		if (m_clicked)
			return;

		StartCoroutine(OnClickRoutine());
	}

	IEnumerator OnClickRoutine()
	{
		m_clicked = true;
		m_spriteObjGO.SetActive(false);

		m_eventMission.OnClickFireRocket(m_spriteObjGO.transform.position);

		Despawn();
		yield return null;
	}

	void GetNewGoal()
	{
		m_goalPosition = transform.position;
		// Only x and y change; z is kept from the current position, and the index wraps from 3 to
		// 0.
		m_goalPosition.x = m_goalPointPosList[m_pathIndex].x;
		m_goalPosition.y = m_goalPointPosList[m_pathIndex].y;
		m_pathIndex++;

		if (m_pathIndex > m_goalPointPosList.Length - 1)
			m_pathIndex = 0;
	}

	void Update ()
	{
		if (!m_spriteObjGO.activeSelf)
			return;

		Vector2 goalDir = m_goalPosition - m_targetDir.transform.position;
		float rotAngleDif = Vector3.Angle(m_targetDir.up, goalDir);
		
		// Vector3.Angle is unsigned, so the cross product's z sign sets the turn direction; turn
		// rate scales with the remaining angle.
		if( Vector3.Cross( m_targetDir.up, goalDir ).z > 0)
			rotAngleDif = - rotAngleDif;
		
		m_eulerRotCache.z += -rotAngleDif * m_rotSpeed * Time.deltaTime;
		m_targetDir.eulerAngles = m_eulerRotCache;

		Vector2 translation = m_targetDir.up * m_speed;
		m_spriteObjGO.transform.eulerAngles = m_eulerRotCache;
		transform.Translate(translation * Time.deltaTime);

		if (goalDir.sqrMagnitude < 1.0f )
			GetNewGoal();
	}
}
