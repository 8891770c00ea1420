-- Part of the SQL Server stand-in: what the T-SQL translation needs in the database. Run by setup.sh
-- as postgres in the program's database, with psql variables admin (the first administrator's login).
create collation if not exists public.ci (provider = icu, locale = 'und-u-ks-level2', deterministic = false);
create schema if not exists dbo authorization :"admin";
create schema if not exists sys;
create schema if not exists mssql_information_schema;
grant usage on schema dbo, sys, mssql_information_schema to public;
alter default privileges for role :"admin" in schema dbo grant all on tables to public;
alter default privileges for role :"admin" in schema dbo grant all on sequences to public;
select format('alter database %I set search_path = dbo, public', current_database()) \gexec

-- On a database set up before, the catalog views below are made anew (their columns may have
-- changed); the program's views that read them are kept aside and put back afterwards.
create temp table saved_views as
  with recursive dep(oid, n) as (
      select rw.ev_class, 1 from pg_depend d join pg_rewrite rw on rw.oid = d.objid
       where d.refobjid in (select c.oid from pg_class c join pg_namespace s on s.oid = c.relnamespace
                             where s.nspname in ('sys', 'mssql_information_schema') and c.relkind = 'v')
    union all
      select rw.ev_class, dep.n + 1 from dep join pg_depend d on d.refobjid = dep.oid join pg_rewrite rw on rw.oid = d.objid
       where rw.ev_class <> dep.oid)
  select c.oid::regclass::text as name, pg_get_viewdef(c.oid) as def, pg_get_userbyid(c.relowner) as owner, max(dep.n) as n
    from dep join pg_class c on c.oid = dep.oid join pg_namespace s on s.oid = c.relnamespace
   where s.nspname not in ('sys', 'mssql_information_schema') group by c.oid;
select format('drop view if exists %s cascade', c.oid::regclass) from pg_class c join pg_namespace s on s.oid = c.relnamespace
 where s.nspname in ('sys', 'mssql_information_schema') and c.relkind = 'v' \gexec

-- SQL Server's catalog views, as far as the program reads them (objects of schema dbo).
create or replace view sys.objects as
  select c.oid as object_id, c.relname::text collate ci as name, n.nspname::text as schema_name,
         case c.relkind when 'v' then 'V' else 'U' end::text as type
    from pg_class c join pg_namespace n on n.oid = c.relnamespace
   where n.nspname = 'dbo' and c.relkind in ('r', 'v', 'p');
create or replace view sys.tables as select * from sys.objects where type = 'U';
create or replace view sys.indexes as
  select i.indrelid as object_id, i.indexrelid as index_id, c.relname::text collate ci as name,
         i.indisunique::int::smallint as is_unique, i.indisprimary::int::smallint as is_primary_key
    from pg_index i join pg_class c on c.oid = i.indexrelid;
create or replace view sys.index_columns as
  select i.indrelid as object_id, i.indexrelid as index_id, k.attnum::int as column_id, k.ord::int as key_ordinal
    from pg_index i, unnest(i.indkey::int2[]) with ordinality k(attnum, ord) where k.attnum > 0;
-- Column names keep the case the scripts gave them (the translator records it as the column comment).
create or replace view sys.columns as
  select a.attrelid as object_id, a.attnum::int as column_id,
         (case when lower(d.description) = a.attname then d.description else a.attname::text end) collate ci as name
    from pg_attribute a left join pg_description d
      on d.objoid = a.attrelid and d.objsubid = a.attnum and d.classoid = 'pg_class'::regclass
   where a.attnum > 0 and not a.attisdropped;
create or replace view sys.server_principals as
  select rolname::text collate ci as name, oid as principal_id, 'S'::text as type, (case when rolcanlogin then 0 else 1 end)::smallint as is_disabled from pg_roles;
create or replace view sys.sql_logins as select * from sys.server_principals;
create or replace view sys.database_principals as select * from sys.server_principals;

-- INFORMATION_SCHEMA with SQL Server's meaning: CONSTRAINT_COLUMN_USAGE lists the columns of the
-- table that holds the constraint (PostgreSQL's lists the referenced columns of a foreign key).
create or replace view mssql_information_schema.referential_constraints as
  select current_database()::text collate ci as constraint_catalog, n.nspname::text as constraint_schema, c.conname::text as constraint_name,
         current_database()::text collate ci as unique_constraint_catalog, un.nspname::text as unique_constraint_schema, u.conname::text as unique_constraint_name
    from pg_constraint c join pg_namespace n on n.oid = c.connamespace
         join pg_constraint u on u.conindid = c.conindid and u.contype in ('p', 'u') and u.conrelid = c.confrelid
         join pg_namespace un on un.oid = u.connamespace
   where c.contype = 'f';
create or replace view mssql_information_schema.constraint_column_usage as
  select current_database()::text collate ci as table_catalog, n.nspname::text as table_schema, t.relname::text as table_name, a.attname::text as column_name,
         current_database()::text collate ci as constraint_catalog, n.nspname::text as constraint_schema, c.conname::text as constraint_name
    from pg_constraint c join pg_class t on t.oid = c.conrelid join pg_namespace n on n.oid = t.relnamespace
         join pg_attribute a on a.attrelid = c.conrelid and a.attnum = any (c.conkey);
create or replace view mssql_information_schema.tables as select * from information_schema.tables;
create or replace view mssql_information_schema.columns as select * from information_schema.columns;

-- The program's views kept aside above, as their owners made them (so their default privileges apply).
select format('set role %I; create view %s as %s reset role', owner, name, def) from saved_views order by n \gexec

-- Dynamic SQL of the procedures (EXEC (@sql)): the login statements, as PostgreSQL roles.
create or replace function sys.exec_tsql(s text) returns void language plpgsql security definer
  set search_path = pg_catalog as $$
declare
  m text[];
  id constant text := '\[((?:[^\]]|\]\])+)\]|"([^"]+)"|([^\s;]+)';
  pw constant text := 'password\s*=\s*N?''((?:[^'']|'''')*)''';
begin
  s := btrim(s, E' \t\r\n;');
  m := regexp_match(s, '^create\s+login\s+(?:' || id || ')\s+with\s+' || pw, 'i');
  if m is not null then
    execute format('create role %I login password %L', replace(coalesce(m[1], m[2], m[3]), ']]', ']'), replace(m[4], '''''', ''''));
    return;
  end if;
  m := regexp_match(s, '^alter\s+login\s+(?:' || id || ')\s+with\s+' || pw, 'i');
  if m is not null then
    execute format('alter role %I password %L', replace(coalesce(m[1], m[2], m[3]), ']]', ']'), replace(m[4], '''''', ''''));
    return;
  end if;
  m := regexp_match(s, '^alter\s+login\s+(?:' || id || ')\s+(enable|disable)\s*$', 'i');
  if m is not null then
    execute format('alter role %I %s', replace(coalesce(m[1], m[2], m[3]), ']]', ']'), case when lower(m[4]) = 'enable' then 'login' else 'nologin' end);
    return;
  end if;
  m := regexp_match(s, '^drop\s+login\s+(?:' || id || ')\s*$', 'i');
  if m is not null then
    execute format('drop role %I', replace(coalesce(m[1], m[2], m[3]), ']]', ']'));
    return;
  end if;
  -- database users and role memberships: every login reaches the database's objects already
  if s ~* '^(create\s+user|alter\s+user|drop\s+user|alter\s+(server\s+)?role|grant|exec(ute)?\s+sp_add)' then
    return;
  end if;
  raise exception 'Dynamic SQL not supported by the SQL Server stand-in: %', s;
end $$;
grant select on all tables in schema sys, mssql_information_schema to public;
