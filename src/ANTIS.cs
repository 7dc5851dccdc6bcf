/*
 * Binds a consent record for the UI and sends consent choices back to a service. The view model
 * loads a ConsentModel by id and exposes its ConsentList and AgreementList as one
 * CompositeCollection for binding. It drives an IStepRunner from the outcome of each service call.
 * ConsentClient3 turns a raw SetConsent reply into a FluentResults Result.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Data;
using FluentResults;
using valtara.Business;
using valtara.Business.Consent.Model;
using valtara.DataAccess.WebService;
using valtara.DataAccess.WebService.ConsentAPI.Request;
using Newtonsoft.Json;

internal sealed class ConsentViewModel : ObservableObject, IConsentView
{
	private IStepRunner stepRunner;

	private ConsentModel consentModel;

	private CompositeCollection combinedModel;

	private IConsentService consentService = ServiceLocator2.GetNotificationService();

	public ConsentModel ConsentModel
	{
		get
		{
			return consentModel;
		}
		set
		{
			if (consentModel != value)
			{
				// Only a different reference gets past the check above. CombinedModel is rebuilt
				// before this property's change notice, so listeners of either property already
				// see the new lists. Reassigning the same instance does nothing.
				consentModel = value;
				BuildCombinedModel();
				RaisePropertyChanged(StringTable.bti(-2033509391));
			}
		}
	}

	public CompositeCollection CombinedModel
	{
		get
		{
			return combinedModel;
		}
		set
		{
			if (combinedModel != value)
			{
				combinedModel = value;
				RaisePropertyChanged(StringTable.bti(-2033509406));
			}
		}
	}

	public ConsentViewModel(IStepRunner runner)
	{
		stepRunner = runner;
	}

	public ConsentViewModel(ConsentModel model, IStepRunner runner)
	{
		// The model is set through the property so that CombinedModel gets built. A null model
		// leaves both properties null, because the field already starts out null.
		ConsentModel = model;
		stepRunner = runner;
	}

	private void BuildCombinedModel()
	{
		CompositeCollection compositeCollection = new CompositeCollection();
		compositeCollection.Add(new CollectionContainer
		{
			Collection = ConsentModel.ConsentList
		});
		compositeCollection.Add(new CollectionContainer
		{
			Collection = ConsentModel.AgreementList
		});
		CombinedModel = compositeCollection;
	}

	/// <summary>
	/// Because this is async void, callers cannot await it or catch its failures. On success the
	/// new model replaces the old one before the runner starts. On failure the runner stops and the
	/// old model stays.
	/// </summary>
	public async void Refresh(int consentId)
	{
		Result<ConsentModel> result = await consentService.GetConsent(consentId);
		if (result.IsSuccess)
		{
			ConsentModel = result.Value;
			stepRunner.Start();
		}
		else
		{
			stepRunner.Stop();
		}
	}

	/// <summary>
	/// ConsentModel must already be set, since its ConsentList is read directly. Each ConsentData
	/// becomes one ConsentStatusModel, and the whole list goes out in a single submit. Success then
	/// pauses the runner and failure resumes it.
	/// </summary>
	public async void Refresh()
	{
		List<ConsentStatusModel> consents = new List<ConsentStatusModel>();
		foreach (ConsentData consent in ConsentModel.ConsentList)
		{
			consents.Add(new ConsentStatusModel(consent));
		}
		Result<object> result = await consentService.SubmitConsents(consents);
		if (result.IsSuccess)
		{
			stepRunner.Pause();
		}
		else
		{
			stepRunner.Resume();
		}
	}
}

internal sealed class ValueBox
{
	private int value;

	public ValueBox()
	{
	}

	public int GetValue()
	{
		return value;
	}

	public void SetValue(int newValue)
	{
		value = newValue;
	}
}

internal sealed class ConsentClient3
{
	private readonly IConsentApi consentApi = ServiceLocator.GetStorageService();

	public ConsentClient3()
	{
	}

	/// <summary>
	/// Maps the reply's Status onto a Result: a success carries Data, and any other status becomes
	/// a Failure with its code and message. Only JsonException is caught, so other exceptions reach
	/// the caller.
	/// </summary>
	public async Task<Result<object>> SetUserConsentAsync(UserSetConsentRequest request)
	{
		try
		{
			ServerResponse<object> response = await consentApi.SetConsent(request);
			if (response.Status.success)
			{
				return Result.Ok(response.Data);
			}
			Error error = new Failure(response.Status.code, response.Status.message);
			return Result.Fail<object>(error);
		}
		catch (JsonException)
		{
			Error error = new JsonParseFailure(GetType().Name);
			return Result.Fail<object>(error);
		}
	}
}
