/*
 * Fetches one definition's JSON over REST using basic authentication, then checks that every
 * environment in it declares the same variable names. A first pass gathers the union of variable
 * names across all environments. A second pass prints each name an environment lacks. If any name
 * is missing, the process exit code is set to ERROR_BAD_SCOPING.
 */
using Newtonsoft.Json.Linq;
using RestSharp;
using RestSharp.Authenticators;
using System;
using System.Linq;

namespace AzDevOpsVarCheckCore
{
    class Program
    {
        private const int ERROR_BAD_SCOPING = 160;

        static void Main(string[] args)
        {
            Console.WriteLine("HELLO WORLD!!! Testing {0} in {1}", args[0], args[1]);
            // args[4] is prepended to args[0] with no separator, and args[1] supplies the
            // definitionId query value.
            var restClient = new RestClient(args[4] + args[0] + "/?definitionId=" + args[1] + "&api-version=5.1");
            // HttpBasicAuthenticator takes the user name first, so args[3] is the user and args[2]
            // the password.
            restClient.Authenticator = new HttpBasicAuthenticator(args[3], args[2]);
            var request = new RestRequest(Method.GET);
            IRestResponse response = restClient.Execute(request);
            var o = JObject.Parse(response.Content);
            Console.WriteLine("Processing {0} environments", o["environments"].Count());
            int envCount = o["environments"].Count();
            var overallVariables = new System.Collections.Generic.List<string>();
            for (int i=0; i<envCount; i++)
            {
                System.Collections.Generic.IList<string> keys =
                        JObject.Parse(o["environments"][i]["variables"].ToString()).Properties().Select(p => p.Name).ToList();
                for (int j=0; j<keys.Count(); j++)
                {
                    // The Contains check keeps the union free of duplicates, in first-seen order.
                    if (!overallVariables.Contains(keys[j])) { overallVariables.Add(keys[j]); }
                }
            }

            bool errors = false;

            // Example: if environment A has x and y but B has only x, the union is x, y, so B
            // reports y.
            for (int i=0; i<envCount; i++)
            {
                try
                {
                    System.Collections.Generic.IList<string> keys =
                        JObject.Parse(o["environments"][i]["variables"].ToString()).Properties().Select(p => p.Name).ToList();

                    for (int j=0; j<overallVariables.Count(); j++)
                    {
                        var searchKey = overallVariables[j];
                        if (!keys.Contains(searchKey))
                        {
                            Console.WriteLine("{0} is not scoped in {1}", searchKey, o["environments"][i]["name"]);
                            errors = true;
                        }
                    }
                }
                catch (Exception e)
                {
                    // Catching per environment lets later environments still be checked.
                    Console.WriteLine("FINISHED!! {0}",e.ToString());
                }
            }

            // The exit code stays at its default unless a missing name was found.
            if (errors)
            {
              Environment.ExitCode = ERROR_BAD_SCOPING;
            }
        }
    }
}
