/*
 * Sends gameplay analytics to GameAnalytics as JSON text. On Start it generates a random custom
 * ID, registers it and fires a session-start event; quitting fires session-end. Each Fire method
 * builds a wrapper whose fields hold separately serialised JSON: a BaseEventData string (event
 * type, subtype, ID, game time) and, for console, metric and function events, a WhaleEventData
 * snapshot of the player's body and camera. The wrapper's JSON then goes to SendStringToGA. The
 * static CustomID is read by BaseEventData, so events built before Start carry no generated ID.
 */
using UnityEngine;
using GameAnalyticsSDK;
using System;

public class TBAW_GA_Interface : MonoBehaviour
{
    public static string CustomID;

    private void Start()
    {

        // The global Random state is saved and restored around ID generation, so seeding from the
        // clock here leaves other code's random sequence unchanged.
        var before_state = UnityEngine.Random.state;
        UnityEngine.Random.InitState((int)(System.DateTime.Now.Ticks % int.MaxValue));

        CustomID = string.Empty;
        for (int i = 0; i < 16; i++)
        {
            // 65 is 'A' and Range(0, 26) excludes 26, so each of the 16 characters is an uppercase
            // letter from A to Z.
            CustomID += (char)(65 + UnityEngine.Random.Range(0, 26));
        }

        UnityEngine.Random.state = before_state;
        GameAnalytics.SetCustomId(CustomID);
        
        FireSessionEvent(SessionSubType.Start);
    }

    private void OnApplicationQuit()
    {
        FireSessionEvent(SessionSubType.End);
    }

    public enum EventType
    {
        Session,
        Console,
        Metric,
        Function,
        ChangeTargetObsolete
    }

    public enum SessionSubType
    {
        Start,
        End
    }

    public enum ConsoleSubType
    {
        BodyCall,
        FunctionCall,
        UICall,
        InvalidCall
    }

    public enum MetricSubType
    {
        NoSubType //Exists for compatibility
    }
    
    public enum FunctionSubType
    {
        Open,
        Closed,
        Edited
    }

    public class BaseEventData
    {
        public string type;
        public string subType;
        public string customID;
        public float time;
        /// <summary>
        /// Type and subtype are stored as their enum names, which lets any enum serve as the
        /// subtype.
        /// </summary>
        public BaseEventData(EventType type, Enum subType)
        {
            this.type = type.ToString();
            this.subType = subType.ToString();
            this.customID = TBAW_GA_Interface.CustomID;
            this.time = UnityEngine.Time.time;
        }

        public string ToJSON()
        {
            return JsonUtility.ToJson(this);
        }
    }

    public class WhaleEventData
    {

        public string bodyPosition;
        public string tailPosition;
        public string leftFlipperPosition;
        public string rightFlipperPosition;
        public string jawPosition;
        public Vector3 whaleRotation;
        public Vector3 whalePosition;
        public Vector3 cameraRotation;

        public WhaleEventData(WhaleBody body, Transform cameraTransform)
        {
            // Body part positions are stored through ToString, so the JSON holds their text form
            // rather than structured values.
            this.bodyPosition = body.BodyPosition.ToString();
            this.tailPosition = body.TailPosition.ToString();
            this.leftFlipperPosition = body.LeftFlipperPosition.ToString();
            this.rightFlipperPosition = body.RightFlipperPosition.ToString();
            this.jawPosition = body.JawPosition.ToString();
            this.whaleRotation = body.transform.eulerAngles;
            this.whalePosition = body.transform.localPosition;
            this.cameraRotation = cameraTransform.eulerAngles;
        }

        /// <summary>
        /// Takes the body from the current player instance and the main camera, so both must exist
        /// when a console or function event fires.
        /// </summary>
        public WhaleEventData() : this(WhalePlayer.PlayerInstance.Body, Camera.main.transform)
        { }

        public string ToJSON()
        {
            return JsonUtility.ToJson(this);
        }
    }
    
    //The event classes are just string wrappers for baseData and subdata

    public class SessionEvent
    {
        public string baseData;
    }

    public class ConsoleEvent
    {
        public string baseData;
        public string whale;
        public string consoleText;
    }

    public class MetricEvent
    {
        public string baseData;
        public string whale;
    }

    public class FunctionEvent
    {
        public string baseData;
        public string whale;
        public string functionName;
        public string parameterName;
        public string functionText;
    }

    public static void FireSessionEvent(SessionSubType sessionType)
    {
        ConsoleEvent e = new ConsoleEvent()
        {
            baseData = new BaseEventData(EventType.Session, sessionType).ToJSON()
        };
        // The wrapper's fields are already JSON strings, so the outer JSON carries them as escaped
        // string values.
        SendStringToGA (JsonUtility.ToJson (e));
    }

    public static void FireConsoleEvent(string consoleText, ConsoleSubType consoleType)
    {
        ConsoleEvent e = new ConsoleEvent()
        {
            baseData = new BaseEventData(EventType.Console, consoleType).ToJSON(),
            whale = new WhaleEventData().ToJSON(),
            consoleText = consoleText
        };
        SendStringToGA(JsonUtility.ToJson(e));
    }

    public static void FireMetricEvent(WhaleBody body, Transform cameraTransform)
    {
        MetricEvent e = new MetricEvent()
        {
            baseData = new BaseEventData(EventType.Metric, MetricSubType.NoSubType).ToJSON(),
            whale = new WhaleEventData(body, cameraTransform).ToJSON()
        };
        SendStringToGA(JsonUtility.ToJson(e));
    }

    public static void FireFunctionEvent(FunctionSubType functionEvent, string functionName, string parameterName, string functionText)
    {
        FunctionEvent e = new FunctionEvent()
        {
            baseData = new BaseEventData(EventType.Function, functionEvent).ToJSON(),
            whale = new WhaleEventData().ToJSON(),
            functionName = functionName,
            parameterName = parameterName,
            functionText = functionText
        };

        SendStringToGA (JsonUtility.ToJson (e));
    }

    private static void SendStringToGA(string s)
    {
        Debug.Log ("Sending analytic tick " + s);
        // The payload travels as the message of an Info-severity error event, and is also written
        // to the Unity log.
        GameAnalytics.NewErrorEvent (GAErrorSeverity.Info, s);
    }

 

}
