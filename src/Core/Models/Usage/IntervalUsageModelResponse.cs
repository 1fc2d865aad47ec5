/*
 * Envelope that holds the interval usage payload under IntervalUsageModelResponseDataObj.
 */
namespace Garmenix.Com.Models.Usage;

public class IntervalUsageModelResponse
{
    public IntervalUsageModelResponseData IntervalUsageModelResponseDataObj { get; set; }
}
