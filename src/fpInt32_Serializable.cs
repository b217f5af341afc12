/*
 * Wraps an fpInt32 for serialization by keeping only its raw integer in fpValue. The Value
 * property rebuilds the fpInt32 from that integer on each read.
 */
using GARLETOR;

using common.x.tinyjson;
using Lornetro;

[System.Serializable]
public class fpInt32_Serializable
{
    [Include]
    public int fpValue;

    [Exclude]
    private fpInt32 internalValue = new fpInt32();


    public fpInt32_Serializable()
    {
        fpValue = 0;
    }

    public fpInt32_Serializable(fpInt32 fpValue)
    {
        this.fpValue = fpValue.value;
    }

    [Exclude]
    public fpInt32 Value
    {
        get
        {
            // The cached internalValue is refreshed from fpValue on every get, so reads reflect
            // changes made through fpValue or through the setter.
            internalValue.value = fpValue;
            return internalValue;
        }
        set
        {
            fpValue = value.value;
        }
    }
}
