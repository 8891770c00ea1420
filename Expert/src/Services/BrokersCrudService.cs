/*
 * Exposes plain CRUD for BrokerModel entirely through inherited base behaviour.
 */
using Expert.Services.Interfaces;
using ExpertModels;

namespace Expert.Services;

public class BrokersCrudService : BaseCrudService<BrokerModel>, IBaseCrudService<BrokerModel>;
