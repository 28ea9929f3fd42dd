/*
 * Outcome of a client call: success flag and failure message.
 */
namespace Soldatec.Radar.Arkis.Client
{
public class ApiResult
{
    public bool IsOk { get; set; }
    public string ErrorMessage { get; set; }
}
}
