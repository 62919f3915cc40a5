/*
 * Declares a result type that exposes a Status, and a generic callback whose onResult takes a
 * value of that result type or a subtype.
 */
namespace Com.Google.Android.Gms.Common.Api {
	public interface Result  {
		

		Com.Google.Android.Gms.Common.Api.Status getStatus(); //()Lcom/google/android/gms/common/api/Status;
	}
}

namespace Com.Google.Android.Gms.Common.Api {
	public interface ResultCallback<R> where R : Com.Google.Android.Gms.Common.Api.Result {
		

		void onResult(R arg_Result_1); //(Lcom/google/android/gms/common/api/Result;)V
	}
}
