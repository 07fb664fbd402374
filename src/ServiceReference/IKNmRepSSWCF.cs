namespace KNmRepSSBD.ServiceReference
{
	using System;
	using System.ServiceModel;
	using System.CodeDom.Compiler;
	
	
	/// <summary>
	/// Contrato del servicio de repositorio
	/// </summary>
	[ServiceContract(Namespace="http://kactus", ConfigurationName="ServiceReference.IKNmRepSSWCF", SessionMode=SessionMode.Required)]
	[GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
	public interface IKNmRepSSWCF
	{
		
		[OperationContract(Action="http://kactus/IKNmRepSSWCF/AS_ApplyUpdates", ReplyAction="http://kactus/IKNmRepSSWCF/AS_ApplyUpdatesResponse")]
		[ServiceKnownType(typeof(object[]))]
		object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);

		[OperationContract(Action="http://kactus/IKNmRepSSWCF/AS_GetRecords", ReplyAction="http://kactus/IKNmRepSSWCF/AS_GetRecordsResponse")]
		[ServiceKnownType(typeof(object[]))]
		object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);

		[ServiceKnownType(typeof(object[]))]
		[OperationContract(Action="http://kactus/IKNmRepSSWCF/AS_DataRequest", ReplyAction="http://kactus/IKNmRepSSWCF/AS_DataRequestResponse")]
		object AS_DataRequest(string ProviderName, object[] Data);

		[OperationContract(Action="http://kactus/IKNmRepSSWCF/AS_GetProviderNames", ReplyAction="http://kactus/IKNmRepSSWCF/AS_GetProviderNamesResponse")]
		object AS_GetProviderNames();
        
		[OperationContract(Action="http://kactus/IKNmRepSSWCF/AS_GetParams", ReplyAction="http://kactus/IKNmRepSSWCF/AS_GetParamsResponse")]
		[ServiceKnownType(typeof(object[]))]
		object AS_GetParams(string ProviderName, ref object OwnerData);

		[OperationContract(Action="http://kactus/IKNmRepSSWCF/AS_RowRequest", ReplyAction="http://kactus/IKNmRepSSWCF/AS_RowRequestResponse")]
		[ServiceKnownType(typeof(object[]))]
		object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);

		[ServiceKnownType(typeof(object[]))]
		[OperationContract(Action="http://kactus/IKNmRepSSWCF/AS_Execute", ReplyAction="http://kactus/IKNmRepSSWCF/AS_ExecuteResponse")]
		void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);
		
		[ServiceKnownType(typeof(object[]))]
		[OperationContract(Action="http://kactus/IKNmRepSSWCF/ProgramLogin", ReplyAction="http://kactus/IKNmRepSSWCF/ProgramLoginResponse")]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);
		
		[OperationContract(Action="http://kactus/IKNmRepSSWCF/Generic", ReplyAction="http://kactus/IKNmRepSSWCF/GenericResponse")]
		[ServiceKnownType(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);
		
		[OperationContract(Action="http://kactus/IKNmRepSSWCF/BuscarFechaServidor", ReplyAction="http://kactus/IKNmRepSSWCF/BuscarFechaServidorResponse")]
        DateTime BuscarFechaServidor();
		
		[OperationContract(Action="http://kactus/IKNmRepSSWCF/ActualizarSalidas", ReplyAction="http://kactus/IKNmRepSSWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);
		
		[OperationContract(Action="http://kactus/IKNmRepSSWCF/BuscarPathProgramaArreglo", ReplyAction="http://kactus/IKNmRepSSWCF/BuscarPathProgramaArregloResponse")]
		[ServiceKnownType(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);
		
		[ServiceKnownType(typeof(object[]))]
		[OperationContract(Action="http://kactus/IKNmRepSSWCF/GenerarRMT", ReplyAction="http://kactus/IKNmRepSSWCF/GenerarRMTResponse")]
        int GenerarRMT(object[] pDataIN);
		
		[OperationContract(Action="http://kactus/IKNmRepSSWCF/AsignaEmpresa", ReplyAction="http://kactus/IKNmRepSSWCF/AsignaEmpresaResponse")]
		[ServiceKnownType(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);
		
		[OperationContract(Action="http://kactus/IKNmRepSSWCF/EjecutarSQL", ReplyAction="http://kactus/IKNmRepSSWCF/EjecutarSQLResponse")]
		[ServiceKnownType(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
	}
}
