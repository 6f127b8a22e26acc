/*
 * The Connect host's part of one REST request, as this example plays it: it finds the operation
 * that the method and route name by its [OperationContract], builds the context chain from the
 * route through the resources' [RestResourceObject], fills the repository (Request, Parameter with
 * the mode, the query parameters and the properties written in the body, the operation with its
 * context) and runs the operation's steps by name. The subject form runs the operations' three
 * set-up steps and then one business subject of the plug-in through the remote crosscut service
 * "TorderelPwsLugRemote"; the route's API version stands in for an operation's [ApiVersion].
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torderel.Connect.Contracts;
using Torderel.Connect.Contracts.Extensions;
using Torderel.Connect.Contracts.Message;
using Torderel.Connect.Contracts.Parameters;
using Torderel.Connect.Contracts.Rest;
using Torderel.Connect.Contracts.Rest.Operations;
using Torderel.Connect.Contracts.ServiceBus;
using Torderel.Connect.Contracts.ServiceBus.Crosscut;
using Torderel.Connect.Contracts.ServiceBus.Crosscut.Operations;
using Torderel.Framework;
using Torderel.Framework.RemoteServiceModel;
using Torderel.Framework.ServiceBus;
using Torderel.Framework.ServiceBus.Crosscut.RemoteStepExecution;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business;

namespace ConnectHost
{
    /// <summary>
    /// What Run gives back: the business objects for the response, every process message gathered,
    /// and whether a step stopped the request.
    /// </summary>
    public sealed class HostResult
    {
        public List<BusinessObject> Objects { get; } = new List<BusinessObject>();

        public List<ProcessMessage> Messages { get; } = new List<ProcessMessage>();

        public bool Stopped { get; set; }
    }

    public static class Host
    {
        /// <summary>
        /// These run in this order: the first stores the Productivity that the second resolves, and
        /// the third reads the resolved productivities.
        /// </summary>
        private static readonly string[] SetupSteps =
        {
            "Torderel.Pws.Lug.ConnectPlugIn.RemoteConnector.Steps.SetInitialProductivityFromGuid",
            "Torderel.Arbeitsplatz.IEO.ServiceBus.LueClient.ProductivityStep",
            "Torderel.Pws.Lug.ConnectPlugIn.RemoteConnector.Steps.ReadProductivities",
        };

        /// <summary>Runs the request; subject names a business subject for the subject form, else null.</summary>
        public static HostResult Run(string method, string route, string body, string subject = null)
        {
            // These are created outside the try so that the catch block and the final copy into
            // result can use them, whatever failed.
            var result = new HostResult();
            var operationResult = new TorderelConnectOperationResult();
            var repository = new BusinessObjectRepository();
            var request = new Request();
            try
            {
                // Only the first '?' splits the route. For /lug/v2/clients/abc/costcenters?top=5
                // the api is lug, the version is v2 and path is clients, abc, costcenters; a route
                // with fewer than two segments throws and ends up as an error message.
                var parts = route.Split(new[] { '?' }, 2);
                var segments = parts[0].Trim('/').Split('/');
                string api = segments[0], version = segments[1];
                var path = segments.Skip(2).ToArray();
                // The HTTP method is matched to RequestMode ignoring case, so get and GET both
                // work; an unknown method throws ArgumentException.
                var parameter = new Parameter { RequestMode = (RequestMode)Enum.Parse(typeof(RequestMode), method, true) };
                foreach (var pair in parts.Length > 1 ? parts[1].Split('&') : new string[0])
                {
                    var nameAndValue = pair.Split(new[] { '=' }, 2);
                    // Each pair splits at its first '=' only, so values may hold '='. A name
                    // without '=' gets an empty value, and a repeated name keeps its last value.
                    parameter.CustomParameters[Uri.UnescapeDataString(nameAndValue[0])] = Uri.UnescapeDataString(nameAndValue.Length > 1 ? nameAndValue[1] : string.Empty);
                }

                // The subject form has no route operation. The bare operation carries no
                // [ApiVersion], so ReadProductivities records version 1, which is overwritten
                // further down.
                var operation = subject == null ? FindOperation(parameter.RequestMode, api, version, path) : new TorderelConnectOperation();
                // The context must exist before the body is read, because the body fills the
                // innermost resource object.
                operation.Context = BuildContext(api, version, path, repository);
                if (body != null)
                {
                    parameter.PropertiesToWrite = new PropertiesToWriteParameter(Json.Fill(operation.Context, body));
                }

                repository.Store(request);
                repository.Store(parameter);
                repository.Store(operation);
                // Steps run in order, and the loop ends at the first one that stops the request.
                foreach (var step in subject == null ? operation.GetProcessStepNames() : SetupSteps)
                {
                    BusinessSubjectRunner.Execute(step, repository, operationResult);
                    if (request.IsStopped)
                    {
                        break;
                    }
                }

                if (subject != null && !request.IsStopped)
                {
                    // The version v2 gives 2. Any leading v characters are trimmed, and a
                    // non-numeric rest throws FormatException, which is caught below.
                    repository.GetSingularContent<DataPathList>().ApiVersion = int.Parse(version.TrimStart('v'));
                    // This snapshot is taken before the remote call so that only the objects the
                    // call added are returned.
                    var before = Contents(repository, typeof(BusinessObject));
                    var remote = RemoteServices.GetService<ICrosscutService>("TorderelPwsLugRemote").ExecuteBusinessSubject(subject, repository);
                    operationResult.ProcessMessages.AddRange(remote.ProcessMessages);
                    result.Objects.AddRange(Contents(repository, typeof(ServiceBusObject)).Except(before));
                }
                else if (subject == null && !request.IsStopped && (parameter.RequestMode == RequestMode.Get || operation.ShouldWriteObjectOfExpectedTypeToResponse))
                {
                    var objects = Contents(repository, operation.ExpectedResultType);
                    // A list operation returns every object of the expected type; any other
                    // operation returns only the first, or none when the repository holds none.
                    result.Objects.AddRange(operation is ListResourceOperation ? objects : objects.Take(1));
                }
            }
            catch (Exception e)
            {
                // Any exception becomes an error message and marks the request erroneous; Run
                // still returns a result rather than throwing.
                operationResult.ProcessMessages.Add(new ProcessMessage { Severity = Severity.Error, Description = e.Message });
                request.SetErroneous(e);
            }

            result.Messages.AddRange(operationResult.ProcessMessages);
            result.Stopped = request.IsStopped;
            return result;
        }

        /// <summary>
        /// Picks the operation class whose [OperationContract] matches the method name, api,
        /// version and route template, then creates it with its parameterless constructor.
        /// </summary>
        private static TorderelConnectOperation FindOperation(RequestMode mode, string api, string version, string[] path)
        {
            var type = ApplicationTypes.FindSingle(
                candidate => typeof(TorderelConnectOperation).IsAssignableFrom(candidate)
                    && candidate.GetCustomAttributes(typeof(OperationContractAttribute), false).Cast<OperationContractAttribute>().Any(
                        contract => contract.Method.ToString() == mode.ToString() && contract.Api == api && contract.Version == version && Matches(contract.Route.Split('/'), path)),
                "operation " + mode + " /" + api + "/" + version + "/" + string.Join("/", path));
            return (TorderelConnectOperation)Activator.CreateInstance(type);
        }

        private static bool Matches(string[] template, string[] path)
        {
            // A template segment starting with { matches any value; other segments must be equal,
            // with case. For clients/{clientId}/costcenters against clients, abc, costcenters, all
            // three match; paths of another length never match.
            return template.Length == path.Length && template.Zip(path, (expected, given) => expected.StartsWith("{", StringComparison.Ordinal) || expected == given).All(match => match);
        }

        /// <summary>Each resource segment of the route gives an object of its type, the segment after it its id.</summary>
        private static ServiceBusObject BuildContext(string api, string version, string[] path, IRepository repository)
        {
            ServiceBusObject context = null;
            var types = path.Select(segment => ResourceType(api, version, segment)).ToArray();
            // For clients, abc, costcenters: clients is a resource and abc is not, so abc becomes
            // the client's Id and i skips past it. Then costcenters gets the client as Parent and
            // no Id, and is returned as the context.
            for (int i = 0; i < path.Length; i++)
            {
                // A segment that is no resource and does not follow one cannot be an id, so the
                // route is rejected.
                if (types[i] == null)
                {
                    throw new KeyNotFoundException("No resource " + path[i] + " was found in /" + api + "/" + version + ".");
                }

                var element = (ServiceBusObject)Activator.CreateInstance(types[i]);
                element.Parent = context;
                if (i + 1 < path.Length && types[i + 1] == null)
                {
                    element.Id = Uri.UnescapeDataString(path[++i]);
                }

                // Every element of the chain is stored in the repository, the outer ones as well
                // as the returned one.
                repository.Store(element);
                context = element;
            }

            return context;
        }

        private static Type ResourceType(string api, string version, string segment)
        {
            try
            {
                return ApplicationTypes.FindSingle(
                    candidate => candidate.GetCustomAttributes(typeof(RestResourceObjectAttribute), false).Cast<RestResourceObjectAttribute>().Any(
                        resource => resource.Api == api && resource.Version == version && resource.Name == segment),
                    "resource " + segment);
            }
            catch (KeyNotFoundException)
            {
                // Null tells BuildContext that the segment is an id rather than a resource.
                return null;
            }
        }

        private static List<BusinessObject> Contents(IRepository repository, Type type)
        {
            IEnumerable<BusinessObject> contents = null;
            // Gives an empty list when the repository has no content of that type.
            return repository.TryGetContent(type, ref contents) ? contents.ToList() : new List<BusinessObject>();
        }
    }
}
