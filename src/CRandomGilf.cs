/*
 * A pickup whose effect type is drawn again at start and after each use, with weights 40, 10, 10,
 * 5, 5 and 30 for the effect values 1 to 6 in declared order.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class CRandomGilf : CGilfBehaviour
{
    // Private Members
    private int m_GilfLength;
    private int[] m_GilfTypePercents;

    // Unity Events

    protected override void Start()
    {
        base.Start();
        m_GilfLength = Enum.GetNames(typeof(CEnum.ECarEffect)).Length;
        // The weights sum to 100, so together with the 0 to 99 roll below every roll lands on one
        // type.
        m_GilfTypePercents = new int[] { 40, 10, 10, 5, 5, 30 };
        ShuffleGilf();
    }

    public override void ActiveGilf(CCarController controller)
    {
        base.ActiveGilf(controller);
        ShuffleGilf();
    }

    // Private Functions
    private void ShuffleGilf()
    {
        int type = 1;
        // Random.Range with ints excludes the maximum, so the roll is 0 to 9998 and the % leaves 0
        // to 99. Example: a roll of 45 passes total 40, stops at total 50 when i is 1, and gives
        // type 2. Because the test is <=, 0 to 40 picks type 1.
        int random = Random.Range(0, 9999) % 100;
        int total = 0;

        for (int i = 0; i < m_GilfTypePercents.Length; ++i)
        {
            total += m_GilfTypePercents[i];

            if (random <= total)
            {
                type = i + 1;
                break;
            }
        }

        m_Type = (CEnum.ECarEffect)type;
    }
}
