/// <summary>
/// Groups three settable strings named Type, OID and Secret, with no logic of its own.
/// </summary>
public class clientTransactionId
{
    public string Type { get; set; }
    public string OID { get; set; }
    public string Secret { get; set; }
}
