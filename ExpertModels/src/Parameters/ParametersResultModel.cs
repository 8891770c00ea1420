/*
 * Plain containers for a parameter-filling result: collected values, typed messages and parameters
 * left empty; each list is null until assigned.
 */
using System.Collections.Generic;

namespace ExpertModels.Parameters
{
	public class ParametersResultModel
	{
		public List<ParameterValueModel> Parameters
		{
			get;
			set;
		}

		public List<ParameterResultMessageModel> Messages
		{
			get;
			set;
		}

		public List<ParameterModel> EmptyParameters
		{
			get;
			set;
		}
	}

	public class ParameterResultMessageModel
	{
		public ParameterResultMessageType MessageType
		{
			get;
			set;
		}

		public string Message
		{
			get;
			set;
		}
	}
}
