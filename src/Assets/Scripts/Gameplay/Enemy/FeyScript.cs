using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Script in charge of handling the fey gameObject.
/// </summary>
public class FeyScript : MonoBehaviour
{
    /// <summary>
    /// The angle levitation from the monster position
    /// </summary>
    [Tooltip("The angle levitation from the monster position")]
    public float m_angleToFly = 30f;
    /// <summary>
    /// The time in seconds that the animation takes to complete.
    /// </summary>
	public float m_flyingTime = 3f;

    [Header("Gold settings")]
    public int m_dropTimes = 4;
    /// <summary>
    /// The end flying point.
    /// </summary>
    public Vector3 target;
    /// <summary>
    /// Determines if the fey is going to return to the pool after reaching the target position.
    /// </summary>
    public bool deactivateAfterReach;
    private BigNumber _lootAmount;
    [HideInInspector]
    public bool isOwned;

    /// <summary>
    /// Reset this fey completely and return it to the pool.
    /// </summary>
    public void ResetFey()
    {
        ManagerBase<MonsterManager>.Instance.ReturnFey(this);
    }

    #region GOLD_MANAGEMENT
    /// <summary>
    /// Releases the gold.
    /// </summary>
    public void ReleaseFey(BigNumber goldLoot)
    {
        this._lootAmount = goldLoot;

        this.transform.SetParent(null);

        this.transform.localScale = Vector3.one;
        this.transform.SetPositionZ(-10 * 39);

        float finalAngle = UnityEngine.Random.Range(this.m_angleToFly, this.m_angleToFly + 30);
        float flyingTime = UnityEngine.Random.Range(this.m_flyingTime, this.m_flyingTime * 0.75f);
        float fixedDepth = this.transform.position.z;

        float endPointX = Mathf.Abs(MainCameraSystem.MainCamMinPoint.x - this.transform.position.x) + 1.2f;

        this.target.x = this.transform.position.x - endPointX;
        this.target.y = this.transform.position.y + (Mathf.Tan(finalAngle * Mathf.Deg2Rad) * endPointX);
        this.target.z = fixedDepth;

        Vector3[] path =
        {
            //This is an anchor before the final target, so the fey won't instantly start going down
            new Vector3(0f, (target.y - this.transform.position.y) * 0.5f, fixedDepth),
            target
        };
        StartCoroutine(this.DropGoldTrailRoutine(flyingTime));
        this.transform.DOPath(path, flyingTime, PathType.CatmullRom).SetEase(Ease.InSine).OnComplete(() =>
        {
            ManagerBase<MonsterManager>.Instance.ReturnFey(this);
        });
    }

    private IEnumerator DropGoldTrailRoutine(float time)
    {
        int dropTimes = this.m_dropTimes;
        time = time * 0.75f;
        float dropInterval = (time / dropTimes);

        if (this._lootAmount < dropTimes)
            dropTimes = this._lootAmount.ToInt32();

        if (dropTimes <= 0)
            dropTimes = 1;

        BigNumber amountPerDrop = BigNumber.Round((_lootAmount / dropTimes));
        BigNumber remainderBigNumber = BigNumber.Round(_lootAmount - (amountPerDrop * dropTimes));

        for (int i = 0; i < dropTimes; i++)
        {
            if (i == dropTimes - 1)
                amountPerDrop += remainderBigNumber;

            ManagerBase<CurrencyManager>.Instance.CreateFeyCoinParticles(amountPerDrop, 1,
                this.transform.position, ManagerBase<StageManagerUI>.Instance.m_currencyUI.m_currencyIcon);
            yield return new WaitForSeconds(dropInterval);
        }
    }
    #endregion
}
