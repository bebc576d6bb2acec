/// <summary>
/// Plain data holder for one result-screen ribbon: a TYPE, two message strings and a coin count,
/// exposed as read-write properties over private fields.
/// </summary>
public class ResultScreenRibbon {

    public enum TYPE {
        SIMPLE,
        TIMED,
        CHARACTER,
        VIDEO,
        PURCHASE
    };

    private TYPE _type;
    private string _message;
    private string _message2;
    private int _coins;

    public ResultScreenRibbon() {

    }

    public int Coins { get => _coins; set => _coins = value; }
    public TYPE Type { get => _type; set => _type = value; }
    public string Message { get => _message; set => _message = value; }
    public string Message2 { get => _message2; set => _message2 = value; }
}
