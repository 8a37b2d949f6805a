/// <summary>
/// How an order was paid.
/// </summary>
public enum PaySource
{
    EN_ALIPAY
}
