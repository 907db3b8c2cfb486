/*
 * Shape of a time-series reply: an array of points, each with parameter id, name, timestamp with
 * offset and a string value.
 */
using System;

namespace analytic.WPF.Entites
{
public class TimeSeriesPointDto 
{
    public int ParamId { get; set; }
    public string Value { get; set; }
    public DateTimeOffset RecTime { get ; set ;}
    public string Name { get ; set ;} // имя параметра
}

public class WellTimeSeriesResponse
{
    public TimeSeriesPointDto[] WellTimeSeries { get; set; }
}
}
