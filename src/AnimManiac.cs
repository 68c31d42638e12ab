/*
 * Drives the DOTween animations for a card table UI: player chips collapsing and flying to the
 * pot, the pot chip flying to a winner, a pulsing winner title, and a number counting up in a text
 * mesh. StaticInit must run first, because it turns tween autoplay off and caches the pot, pot
 * background, pot chip and winner-title scale that the other methods read. Each instance follows
 * this order: Init gathers seat chips, SwitchToTempPlayerChips swaps them for clones, then
 * ShrinkToChipPersonal and PersonalChipCollect animate those clones. PersonalChipCollect destroys
 * the clones when it finishes. CeilToLong and RoundToLong turn floats into longs without passing
 * values beyond int range to Mathf.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using System.Collections;

public class AnimManiac
{
    /// <summary>
    /// Pot transforms are static, so every instance animates toward the same pot that StaticInit
    /// cached.
    /// </summary>
    static Transform potMainTextTransform;
    static Transform potBGTransform=null;
    static Transform potChipTransform;
    /// <summary>
    /// Winner title scale captured by StaticInit, used to reset the title before and after each
    /// celebration so repeated pulses never compound.
    /// </summary>
    static Vector3 winnerScale;

    /// <summary>
    /// Init appends each instance here.
    /// </summary>
    static List<AnimManiac> animManiacList;
    List<Transform> realChipList;
    /// <summary>
    /// Holds the container parents built by SwitchToTempPlayerChips, index-aligned with
    /// realChipList, and is null after FlushTheFakeChipList.
    /// </summary>
    List<Transform> fakeChipList;


    //used for age tracking.
    static int animmaniaccountkeeper=0;

    /// <summary>
    /// Incremented for each container so every "Fakers" object gets a distinct name.
    /// </summary>
    static int l=0;

    static int fakelistflushcount=0;

    public static void StaticInit()
    {

        // With autoplay off, the tweens and sequences built here stay idle until the caller plays
        // them.
        DOTween.defaultAutoPlay = AutoPlay.None;

        animManiacList = new List<AnimManiac>();

        winnerScale = GUIManager.instance.winnerPack.FindChild("winner").localScale;



        potMainTextTransform = GUIManager.instance.totalpot_text.transform;
        // These checks only log, and execution carries on to the next lookup.
        if (potMainTextTransform == null)
        {
            Debug.LogError("Null found!");
        }

        potBGTransform = potMainTextTransform.FindChild("bg");
        if (potBGTransform == null)
        {
            Debug.LogError("Null found!");
        }

        potChipTransform = potBGTransform.FindChild("Sprite2");
        if (potChipTransform == null)
        {
            Debug.LogError("Null found!");
        }
    }
    public void Init()
    {
        animmaniaccountkeeper++;
        Debug.Log("anim man count: " + animmaniaccountkeeper);
        animManiacList.Add(this);
        fakeChipList = new List<Transform>();
        realChipList = new List<Transform>();

        //---(cache options)
        foreach (KeyValuePair<string, GameObject> playdata in GUIManager.instance.occupied_seats)
        {
            GameObject player_pack = playdata.Value as GameObject;
            Transform bull = null;
                // Only seats whose profile has a C2P child go into realChipList; the rest are
                // logged and skipped, so list indices need not match seat order.
                bull = player_pack.transform.FindChild("PlayerProfile(Clone)").FindChild("C2P");

            if (bull != null)
            {
                realChipList.Add(bull);
            }
            else
            {
                Debug.Log("bull found");
            }

        }
    }
    public void SwitchToTempPlayerChips()
    {
        // Starts a fresh list each call, rebuilding one container per entry of realChipList.
        fakeChipList = new List<Transform>();

        foreach (Transform tx in realChipList)
        {
            // The clone is placed at the real chip's position and rotation so the swap is
            // invisible.
            Transform fakechip = (GameObject.Instantiate(tx.gameObject, tx.position, tx.rotation) as GameObject).transform;
            Transform fakeChipContainerParent = (new GameObject("Fakers" + l++)).transform;

            // The container takes the clone's Sprite1 pose and the clone's scale, so anything
            // tweened on the container moves around that sprite.
            fakeChipContainerParent.position = fakechip.FindChild("Sprite1").position;
            fakeChipContainerParent.rotation = fakechip.FindChild("Sprite1").rotation;
            fakeChipContainerParent.localScale = fakechip.localScale;
            fakechip.SetParent(fakeChipContainerParent);

            fakeChipList.Add(fakeChipContainerParent);
        }

        // Runs as a separate pass and relies on fakeChipList[i] matching realChipList[i]: each
        // clone copies its original's visibility before the original is hidden.
        for (int i = 0; i < realChipList.Count; i++)
        {
            fakeChipList[i].gameObject.SetActive(realChipList[i].gameObject.activeSelf);
            realChipList[i].gameObject.SetActive(false);
        }

    }

    public void reportLists()
    {
        foreach (Transform tx in fakeChipList)
        {
            Debug.Log(tx.name);
        }

        foreach (Transform tx in realChipList)
        {
            Debug.Log(tx.name);
        }
    }

    /// <summary>
    /// Destroys each container together with its cloned children, then nulls the list. A second
    /// call returns early, and SwitchToTempPlayerChips must run again before the animation methods,
    /// which iterate fakeChipList.
    /// </summary>
    public void FlushTheFakeChipList()
    {
        fakelistflushcount++;

        if (fakeChipList == null)
        { 
           return;
        }
        foreach (Transform tx in fakeChipList)
        {
            MonoBehaviour.Destroy(tx.gameObject);
        }
        fakeChipList = null;
    }


    public Sequence ShrinkToChipPersonal(float t)
    {

        Sequence seq = null;

      
        // All tweens are inserted at time 0, so every clone collapses at once. If fakeChipList is
        // empty, no sequence is made and null is returned.
        foreach (Transform tX in fakeChipList)
        {
            
            Transform t_C2P = tX.FindChild("C2P(Clone)");
            Transform Sprite1 = t_C2P.FindChild("Sprite1");

            // Sprite1 is lifted out of C2P first so it stays visible while C2P shrinks. Because
            // its world pose is kept, its localPosition becomes relative to the container, the
            // same space as C2P.
            Sprite1.SetParent(tX);

            
            // Slides C2P's pivot onto Sprite1's x while its width goes to 0, so the bar appears to
            // fold into the chip.
            Tween tw1 = t_C2P.DOLocalMoveX(Sprite1.localPosition.x, t);
            Tween tw2 = t_C2P.DOScaleX(0, t);

            if (seq == null)
            {
                seq = DOTween.Sequence();
            }
            seq.Insert(0, tw2);
            seq.Insert(0, tw1);


            seq.InsertCallback(t, () =>
            {
                t_C2P.gameObject.SetActive(false);
            });
        }

        return seq;
    }

    /// <summary>
    /// Moves every container to the pot chip in parallel over t. At t, the callback shows the pot
    /// background and chip, sets the chip sprite from ChipImageId(amount), hides the containers and
    /// flushes them.
    /// </summary>
    public Sequence PersonalChipCollect(float t, long amount)
    {
        Sequence seq = DOTween.Sequence();


        foreach (Transform tX in fakeChipList)
        {
            Tween tw1 = tX.DOMove(potChipTransform.position, t);
            seq.Insert(0, tw1);
        }

        seq.InsertCallback(t, () =>
        {
            potBGTransform.gameObject.SetActive(true);
            potChipTransform.gameObject.SetActive(true);

            Debug.Log("Chip Image Id Found: " + GUIManager.ChipImageId(amount));

            potChipTransform.GetComponent<tk2dSprite>().spriteId =
                GUIManager.ChipImageId(amount);

            foreach (Transform tX in fakeChipList)
            {
                tX.gameObject.SetActive(false);
            }

            // The flush leaves fakeChipList null, so this instance needs SwitchToTempPlayerChips
            // again before its next collect.
            FlushTheFakeChipList();
       

        });

        return seq;
    }





    /// <summary>
    /// Coroutine that advances one step per frame. Its step and frame count come from
    /// Time.deltaTime sampled once at the start. For example, start 0, end 1000, time 1 and
    /// deltaTime 0.02 give a step of ceil(20) = 20 over N = 50 frames.
    /// </summary>
    public static IEnumerator ChangeTextGradually(string pretext, tk2dTextMesh txtHolder, long startValue, long endValue, float time)
    {
        long deltaValue = CeilToLong((endValue - startValue) * Time.deltaTime / time);

        int N = Mathf.CeilToInt(time / Time.deltaTime);

        long templong = startValue;
        for (int i = 0; i < N; i++)
        {
            // The branch orders the Mathf.Clamp bounds by direction so the running value never
            // overshoots endValue either way. When start equals end, the step is 0 and the else
            // branch clamps between equal bounds.
            if (deltaValue > 0)
            {
                templong = RoundToLong(Mathf.Clamp(templong + deltaValue, startValue, endValue));
            }
            else
            {
                templong = RoundToLong(Mathf.Clamp(templong + deltaValue, endValue, startValue));
            }
            txtHolder.text = pretext + GUIManager.instance.FormatedNumber(templong);

            yield return null;
        }
        // After the loop the exact endValue is written, hiding any rounding drift from the float
        // steps.
        txtHolder.text = pretext + GUIManager.instance.FormatedNumber(endValue);
    }

   

    public static Sequence ChipGotoWinner(Transform winner, float t)
    {
		Sequence seq = null;
		
		// Works on a hidden copy so the real pot chip stays in place; the copy is destroyed by the
		// last callback.
		Transform tempPotChip = (GameObject.Instantiate(potChipTransform.gameObject, potChipTransform.position, potChipTransform.rotation) as GameObject).transform;
		tempPotChip.localScale = potChipTransform.localScale;
		tempPotChip.gameObject.SetActive(false);

		Transform tempTx = tempPotChip;
		
		Vector3 targetPosition=winner.position+new Vector3(0,0,1);
		
		Tween tw1 = tempTx.DOMove(targetPosition, t);
			
		if (seq == null)
		{
			seq = DOTween.Sequence();
		}
		
		// The copy is shown and pushed 1 along z only when the sequence reaches this point, not
		// when the sequence is built.
		seq.AppendCallback(()=>{
			tempTx.gameObject.SetActive(true);
			tempTx.Translate(0,0,1);
			});
		seq.Append(tw1);
		seq.AppendCallback(()=>{
			tempTx.gameObject.SetActive(false);	
			GameObject.Destroy(tempPotChip.gameObject);
		});
		return seq;
	}
	
	
	

    /// <summary>
    /// Builds a reset callback, then winnerTitlePulseCount scale-up/scale-down pairs, then a hide
    /// callback. Each half-pulse takes winCelebrationTime / (count × 2), so with the defaults each
    /// half takes 6 / 18 ≈ 0.33 s and the pulses fill 6 s.
    /// </summary>
    public static Sequence WinnerCelebrationAnimations(Transform winnerPack,Transform winnerPref,float winCelebrationTime=6f,int winnerTitlePulseCount=9, float scaleUpMult=1.5f)
    {
        Transform winnerText = winnerPack.FindChild("winner");
        GameObject winnerParticle =winnerPack.FindChild("NewParticle").gameObject;

        Sequence seq = DOTween.Sequence();

        seq.AppendCallback(()=>{
            //Setting a baseline for height.
            winnerText.localScale = winnerScale;
            winnerPack.position=winnerPref.position;
            winnerText.gameObject.SetActive(true);
			winnerParticle.SetActive(true);
        });

        float winText_Anim_unittime = winCelebrationTime / (winnerTitlePulseCount * 2);

        // This is read when the sequence is built, before the reset callback runs, so the pulse
        // target depends on the title's scale at build time.
        Vector3 baseScale = winnerText.localScale;

        for (int i = 0; i < winnerTitlePulseCount; i++)
        {
            Tween tween1 = DOTween.To(()=> winnerText.localScale, (v)=> winnerText.localScale = v, baseScale * scaleUpMult, winText_Anim_unittime);
            Tween tween2 = DOTween.To(() => winnerText.localScale, (v) => winnerText.localScale = v, baseScale , winText_Anim_unittime);

            seq.Append(tween1).Append(tween2);
        }

        seq.AppendCallback(()=>
        {
            winnerText.localScale = winnerScale;
            Debug.Log("Set to base scale: " + baseScale);
            winnerText.gameObject.SetActive(false);
            winnerParticle.SetActive(false);
        });

        return seq;
    }

    /// <summary>
    /// When f is positive: Will return long order num toward positive ininity.
    /// When f is negative: Will return long order num toward negative ininity.
    /// </summary>
    /// <param name="f"></param>
    /// <returns></returns>
    private static long CeilToLong(float f)
    {
        bool isNeg = false;
        if (f < 0)
        {
            isNeg = true;
            f = -f;
        }

        long longResult;
        // Splits the magnitude into whole multiples of int.MaxValue plus a remainder so
        // Mathf.CeilToInt only ever sees an int-sized value. For example, 2.3 becomes 0 multiples
        // plus ceil(2.3) = 3, and -2.3 becomes -3, rounding away from zero.
        int floorDivideInt = Mathf.FloorToInt(f / int.MaxValue);
        longResult = (long)floorDivideInt * int.MaxValue;
        float remainder = f - longResult;
        longResult += Mathf.CeilToInt(remainder);

        if (isNeg)
        {
            longResult = -longResult;
        }
        return longResult;
    }

    /// <summary>
    /// Carries out the normal mathematical rounding off algorithm and converts the result to a
    /// long data type. When there is no preference then it will return the number towards positive ininity.
    /// </summary>
    /// <param name="f"></param>
    /// <returns></returns>
    private static long RoundToLong(float f)
    {
        long ceilLong;
        {
            int floorDivideInt = Mathf.FloorToInt(f / int.MaxValue);
            ceilLong = (long)floorDivideInt * int.MaxValue;
            float remainder = f - ceilLong;
            ceilLong += Mathf.CeilToInt(remainder);
        }

        long floorLong;
        {
            int floorDivideInt = Mathf.FloorToInt(f / int.MaxValue);
            floorLong = (long)floorDivideInt * int.MaxValue;
            float remainder = f - floorLong;
            floorLong += Mathf.FloorToInt(remainder);
        }

        // Ties go to the ceiling. For example, 2.5 gives ceil 3 and floor 2, both 0.5 away, so 3
        // is returned; 2.4 gives distances 0.6 and 0.4, so 2 is returned.
        if ((ceilLong - f) <= (f - floorLong))
        {
            return ceilLong;
        }
        else
        {
            return floorLong;
        }
    }
}
