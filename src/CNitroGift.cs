using UnityEngine;

public class CNitroGift : CGilfBehaviour
{
    public override void ActiveGilf(CCarController controller)
    {
        base.ActiveGilf(controller);

        controller.SetCurrentNitro(controller.GetCurrentNitro() + m_AmountNitro);
    }
}
