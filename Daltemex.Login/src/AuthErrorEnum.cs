/*
 * Defines five named authentication states; None comes first, so it is the enum's default value.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using Microsoft.Identity.Client;
using Newtonsoft.Json;

namespace Daltemex.Login
{
    public enum AuthErrorEnum
    {
        None,
        InvalidCredentials,
        ConnectionProblem,
        Waiting,
        Good
    }
}
