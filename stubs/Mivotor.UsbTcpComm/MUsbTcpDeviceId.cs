// Stand-in for the USB device library's device id: which module (product and address) to open.

/// <summary>
/// Identifies one USB module by its product name and its address.
/// </summary>
public class MUsbTcpDeviceId
{
    private string m_product;
    private string m_address2;

    public string Product
    {
        get { return m_product; }
    }

    public string Address2
    {
        get { return m_address2; }
    }

    public void SetProduct(string product)
    {
        m_product = product;
    }

    public void SetAddress2(string address2)
    {
        m_address2 = address2;
    }
}
