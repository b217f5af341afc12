using System;
using System.Collections.Generic;

namespace Uniject
{
    public interface IHTTPRequest
    {
        Dictionary<String, String> responseHeaders { get; }
        byte[] bytes { get; }
        String contentString { get; }
        String error { get; }
    }
}
