using UnityEngine;

public class CNitroGift : CGilfBehaviour
{
    public override void ActiveGilf(CCarController controller)
    {
        base.ActiveGilf(controller);

        // The base already adds the nitro of a NitroForce gift.
        if (m_Type != CEnum.ECarEffect.NitroForce)
            controller.SetCurrentNitro(controller.GetCurrentNitro() + m_AmountNitro);
    }
}
