/*
 * Contract for a GET with headers and a POST with parameters, both returning untyped objects.
 */
using System;
using System.Collections.Generic;

namespace Uniject
{
    public interface IURLFetcher
    {
        Object doGet(String url, Dictionary<String,String> headers);
        Object doPost(String url, Dictionary<String,String> parameters);
        IHTTPRequest getResponse();
    }
}
